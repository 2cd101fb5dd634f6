/*
 * Shared test support: a small HTTP/1.1 server on raw sockets, started by a module initializer
 * before any test; a table of routes that tests fill through Serve and Publish; a log of requested
 * paths read through Taken; and Given, which makes scratch folders, builds a sample client and
 * reaches private members. Routes, Short and Requests are touched from pool threads, so every
 * access locks Routes. Tests run one at a time because they share these tables, the registry key
 * and a fixed port. The compiler recognises ModuleInitializer by its full name, so declaring the
 * attribute here is enough for [ModuleInitializer] to work.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Text;
using System.Threading;
using TalriRio;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace System.Runtime.CompilerServices { sealed class ModuleInitializerAttribute : Attribute { } }

/// <summary>The tests' own HTTP server on 127.0.0.1, serving Routes by path and logging requests.</summary>
static class Web
{
    /// <summary>
    /// Maps a request path to its body; a path with no entry gets 404.
    /// </summary>
    public static readonly Dictionary<string, byte[]> Routes = new Dictionary<string, byte[]>();
    /// <summary>
    /// Paths whose body is sent only half-way.
    /// </summary>
    public static readonly HashSet<string> Short = new HashSet<string>();
    /// <summary>
    /// Every requested path in arrival order, including unknown paths; Publish clears it.
    /// </summary>
    public static readonly List<string> Requests = new List<string>();
    public static string Root;
    /// <summary>
    /// Counts publications in this run to name versions v1, v2 and so on.
    /// </summary>
    static int published;

    // Both programs read SYLARIX_UPDATE_BASE and SYLARIX_GAME_HOST once, so they are set before any test runs.
    [ModuleInitializer]
    internal static void Start()
    {
        // Port 0 lets the system pick a free port, and Root records it for both programs and the
        // tests.
        TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        Root = "http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port;
        Environment.SetEnvironmentVariable("SYLARIX_UPDATE_BASE", Root + "/updates");
        Environment.SetEnvironmentVariable("SYLARIX_GAME_HOST", "127.0.0.1");
        if (Directory.Exists(Given.Scratch)) Directory.Delete(Given.Scratch, true);
        // A background thread does not keep the test process alive; each connection is answered on
        // a pool thread, so a slow reply does not hold up the accept loop.
        new Thread(() => { while (true) { TcpClient client = listener.AcceptTcpClient(); ThreadPool.QueueUserWorkItem(_ => Answer(client)); } }) { IsBackground = true }.Start();
    }

    static void Answer(TcpClient client)
    {
        using (client) using (NetworkStream stream = client.GetStream())
        {
            StreamReader reader = new StreamReader(stream, Encoding.ASCII);
            // The path is the second token of the request line, unescaped: "GET
            // /updates/files/World3/Object300.bmd HTTP/1.1" gives
            // "/updates/files/World3/Object300.bmd".
            string path = Uri.UnescapeDataString(reader.ReadLine().Split(' ')[1]);
            // Headers are skipped up to the blank line; a request body is never read.
            while (!String.IsNullOrEmpty(reader.ReadLine())) { }
            byte[] body; bool cut;
            lock (Routes) { Requests.Add(path); Routes.TryGetValue(path, out body); cut = Short.Contains(path); }
            string head = body == null ? "HTTP/1.1 404 Not Found\r\nContent-Length: 0" : "HTTP/1.1 200 OK\r\nContent-Length: " + body.Length;
            byte[] bytes = Encoding.ASCII.GetBytes(head + "\r\nConnection: close\r\n\r\n");
            stream.Write(bytes, 0, bytes.Length);
            // With cut the declared Content-Length stays whole, so 4096 declared and 2048 sent
            // leaves the client short when the connection closes.
            if (body != null) stream.Write(body, 0, cut ? body.Length / 2 : body.Length);
        }
    }

    /// <summary>
    /// Returns a copy taken under the lock, so callers can enumerate it while requests keep
    /// arriving.
    /// </summary>
    public static List<string> Taken(string prefix) { lock (Routes) return Requests.Where(r => r.StartsWith(prefix)).ToList(); }

    public static void Serve(string path, byte[] body) { lock (Routes) Routes[path] = body; }

    public static void Serve(string path, string text) { Serve(path, Encoding.UTF8.GetBytes(text)); }

    /// <summary>Publishes a client folder under /updates the way the programs read it; returns its manifest.</summary>
    public static Manifest Publish(string client)
    {
        string data = Path.Combine(client, "Data");
        // Each file under Data becomes an entry with its forward-slash path relative to Data, its
        // length and its ClientFiles.Hash.
        Manifest manifest = new Manifest { files = Files(data).Select(rel => new FileEntry { path = rel, size = new FileInfo(Path.Combine(data, rel)).Length, sha256 = ClientFiles.Hash(Path.Combine(data, rel)) }).ToList() };
        // Every call gets a new version, even when nothing changed: the first is v1, the next v2.
        manifest.version = "v" + ++published;
        lock (Routes) { Requests.Clear(); }
        Serve("/updates/manifest.json", ClientFiles.Json.Serialize(manifest));
        Serve("/updates/version.txt", manifest.version);
        Serve("/updates/data.zip", Zip(data, "Data/", Files(data)));
        // Files returns paths with '/', so the Data/ filter works on Windows too; everything else
        // in the client goes into pc-core.zip under SylaRix-PC/.
        Serve("/updates/pc-core.zip", Zip(client, "SylaRix-PC/", Files(client).Where(rel => !rel.StartsWith("Data/"))));
        // Each data file is also served alone, for the per-file update route.
        foreach (FileEntry f in manifest.files) Serve("/updates/files/" + f.path, File.ReadAllBytes(Path.Combine(data, f.path)));
        return manifest;
    }

    public static IEnumerable<string> Files(string root)
    {
        // Sorted by ordinal comparison, so the order of manifests and zips never depends on
        // culture.
        return Directory.GetFiles(root, "*", SearchOption.AllDirectories).Select(f => f.Substring(root.Length + 1).Replace('\\', '/')).OrderBy(f => f, StringComparer.Ordinal);
    }

    public static byte[] Zip(string root, string prefix, IEnumerable<string> files)
    {
        MemoryStream buffer = new MemoryStream();
        // leaveOpen is true so the buffer can still be read after disposing the archive, which is
        // when its central directory gets written.
        using (ZipArchive zip = new ZipArchive(buffer, ZipArchiveMode.Create, true))
            foreach (string rel in files) zip.CreateEntryFromFile(Path.Combine(root, rel), prefix + rel);
        return buffer.ToArray();
    }

    public static string Write(string path, string text)
    {
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        File.WriteAllText(path, text);
        return path;
    }
}

static class Given
{
    public static string Here => AppDomain.CurrentDomain.BaseDirectory;
    public static string GameClient => Path.Combine(Here, "Main.exe");
    public static string Launcher => Path.Combine(Here, "RaldeBex.exe");
    /// <summary>
    /// Deleted once when Web starts, so scratch from earlier runs does not pile up.
    /// </summary>
    public static readonly string Scratch = Path.Combine(Path.GetTempPath(), "sylarix-tests");

    public static string Folder()
    {
        string folder = Path.Combine(Scratch, Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(folder);
        return folder;
    }

    /// <summary>A client folder as the update server publishes it, with 1000 small data files.</summary>
    public static string Client()
    {
        // 1000 files "data 0" to "data 999" go into World0 to World9 by i / 100, e.g. Object250
        // lands in World2; with Text_Por.txt and the two files in SylaRixClient, Data holds 1003
        // files.
        string client = Folder();
        File.Copy(GameClient, Path.Combine(client, "Main.exe"));
        Directory.CreateDirectory(Path.Combine(client, "Data", "SylaRixClient"));
        File.Copy(GameClient, Path.Combine(client, "Data", "SylaRixClient", "Main.exe"));
        File.Copy(Launcher, Path.Combine(client, "Data", "SylaRixClient", "RaldeBex.exe"));
        Web.Write(Path.Combine(client, "Data", "Local", "Por", "Text_Por.txt"), "texto");
        for (int i = 0; i < 1000; i++) Web.Write(Path.Combine(client, "Data", "World" + i / 100, "Object" + i + ".bmd"), "data " + i);
        return client;
    }

    /// <summary>Runs a private method, rethrowing what it throws.</summary>
    public static object Call(object target, string name, params object[] args)
    {
        // Only non-public instance methods are found; reflection wraps what the method throws, so
        // the inner exception is rethrown with its own stack trace, letting Assert.Throws see the
        // real type.
        try { return target.GetType().GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(target, args); }
        catch (TargetInvocationException e) { ExceptionDispatchInfo.Capture(e.InnerException).Throw(); throw; }
    }

    public static T Field<T>(object target, string name)
    {
        // Only non-public instance fields are read; an unknown name leaves GetField with null and
        // fails here with NullReferenceException.
        return (T)target.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(target);
    }

    public static void Set(object target, string name, object value)
    {
        target.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(target, value);
    }
}
