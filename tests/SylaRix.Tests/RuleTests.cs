/*
 * Checks the rules in ClientFiles on their own: validation of a published manifest, containment of
 * entry paths, extraction of a zip against a manifest, a cut-off download, replacing Main.exe, and
 * removing old files. Manifests are built in memory, by Listing with made-up hashes or by Entry
 * with real ones, and served by Web under /rules/ so they never touch the /updates routes that
 * JobTests uses. Each case works in its own Given.Folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using TalriRio;
using Xunit;

/// <summary>The rules in TalriRio.ClientFiles that install, update and repair rest on.</summary>
public class RuleTests
{
    /// <summary>
    /// Entries World/Object0.bmd onward, with size i and a 64-character hash of 'a', which is valid
    /// hex; 999 entries are refused and 1000 accepted.
    /// </summary>
    static Manifest Listing(int count)
    {
        return new Manifest { version = "v1", files = Enumerable.Range(0, count).Select(i => new FileEntry { path = "World/Object" + i + ".bmd", size = i, sha256 = new string('a', 64) }).ToList() };
    }

    /// <summary>
    /// Each name gets its own manifest.json and version.txt under /rules/, so cases never read each
    /// other's routes.
    /// </summary>
    static Manifest Offer(string name, Manifest manifest, string version)
    {
        Web.Serve("/rules/" + name + "/manifest.json", ClientFiles.Json.Serialize(manifest));
        Web.Serve("/rules/" + name + "/version.txt", version);
        return ClientFiles.GetManifest(Web.Root + "/rules/" + name);
    }

    [Theory]
    [InlineData("few")]
    [InlineData("short hash")]
    [InlineData("not hex")]
    [InlineData("twice")]
    [InlineData("unsafe")]
    [InlineData("version")]
    public void GetManifestRefusesABadPublication(string fault)
    {
        // Only "few" changes the count; every other case keeps 1000 entries and breaks one thing.
        Manifest manifest = Listing(fault == "few" ? 999 : 1000);
        if (fault == "short hash") manifest.files[5].sha256 = new string('a', 63);
        if (fault == "not hex") manifest.files[5].sha256 = new string('g', 64);
        // Differs from entry 3, World/Object3.bmd, only by case, so it counts as a duplicate only
        // if paths are compared without regard to case.
        if (fault == "twice") manifest.files[7].path = "WORLD/object3.bmd";
        if (fault == "unsafe") manifest.files[9].path = "../Main.exe";
        // Spaces become dashes to form the route name; "version" serves v2 against a manifest that
        // says v1.
        Assert.Throws<InvalidDataException>(() => Offer(fault.Replace(' ', '-'), manifest, fault == "version" ? "v2" : "v1"));
    }

    [Fact]
    public void GetManifestAcceptsAWholePublication()
    {
        // The trailing newline in version.txt is still accepted as v1.
        Manifest manifest = Offer("good", Listing(1000), "v1\n");
        Assert.Equal("v1", manifest.version);
        Assert.Equal(1000, manifest.files.Count);
    }

    [Theory]
    [InlineData("Local/../../Main.exe")]
    [InlineData("Local//Main.exe")]
    [InlineData("/etc/passwd")]
    [InlineData("C:/Windows/win.ini")]
    [InlineData("")]
    public void UnsafePathsAreRefused(string path)
    {
        // Refused: parent steps, an empty segment, rooted and drive paths, and the empty string.
        Assert.Throws<InvalidDataException>(() => ClientFiles.Inside(Path.GetTempPath(), path));
    }

    [Fact]
    public void ACleanPathLandsInsideTheRoot()
    {
        string root = Given.Folder();
        // Both separators are accepted and the result is built with the platform's separator under
        // root.
        Assert.Equal(Path.Combine(root, "Local", "Por", "Text.txt"), ClientFiles.Inside(root, "Local\\Por/Text.txt"));
    }

    static FileEntry Entry(string path, string content)
    {
        byte[] bytes = Encoding.UTF8.GetBytes(content);
        // BitConverter gives "AB-CD-…", so hashes built here are uppercase hex with the dashes
        // removed.
        using (SHA256 sha = SHA256.Create()) return new FileEntry { path = path, size = bytes.Length, sha256 = BitConverter.ToString(sha.ComputeHash(bytes)).Replace("-", "") };
    }

    /// <summary>Extracts a zip of "name=content;…" entries against a manifest of a.txt=a and b.txt=b.</summary>
    static string Extract(string entries, params FileEntry[] more)
    {
        // The zip is written with entries under the Data/ prefix, which Extract strips, and
        // extracted into out.
        string folder = Given.Folder(), zip = Path.Combine(folder, "data.zip");
        using (System.IO.Compression.ZipArchive archive = System.IO.Compression.ZipFile.Open(zip, System.IO.Compression.ZipArchiveMode.Create))
            foreach (string[] entry in entries.Split(';').Select(e => e.Split('=')))
                using (StreamWriter writer = new StreamWriter(archive.CreateEntry(entry[0]).Open())) writer.Write(entry[1]);
        Manifest manifest = new Manifest { version = "v1", files = new List<FileEntry> { Entry("a.txt", "a"), Entry("b.txt", "b") }.Concat(more).ToList() };
        ClientFiles.Extract(zip, "Data/", Path.Combine(folder, "out"), manifest, null, CancellationToken.None);
        return Path.Combine(folder, "out");
    }

    [Theory]
    [InlineData("Extras/a.txt=a;Data/a.txt=a;Data/b.txt=b")]
    [InlineData("Data/a.txt=a;Data/b.txt=b;Data/a.txt=a")]
    [InlineData("Data/a.txt=A;Data/b.txt=b")]
    [InlineData("Data/a.txt=a")]
    public void ExtractRefusesAPackageThatDoesNotMatchTheManifest(string entries)
    {
        Assert.Throws<InvalidDataException>(() => Extract(entries));
    }

    [Fact]
    public void ExtractDoesNotRequireWindowsMetadata()
    {
        // desktop.ini and Local/Thumbs.db are in the manifest but not in the zip, and extraction
        // must still succeed.
        string output = Extract("Data/a.txt=a;Data/b.txt=b", Entry("desktop.ini", "x"), Entry("Local/Thumbs.db", "y"));
        Assert.Equal("b", File.ReadAllText(Path.Combine(output, "b.txt")));
    }

    [Fact]
    public void DownloadRefusesAShortBodyAndLeavesNoFileUnderTheRealName()
    {
        // Listing the path in Web.Short makes the server declare 4096 bytes but send only 2048
        // before closing.
        Web.Serve("/rules/short.zip", new byte[4096]);
        Web.Short.Add("/rules/short.zip");
        string destination = Path.Combine(Given.Folder(), "short.zip");
        Assert.ThrowsAny<IOException>(() => ClientFiles.Download(Web.Root + "/rules/short.zip", destination, null, CancellationToken.None));
        // Nothing may appear under the real name after a failed download.
        Assert.False(File.Exists(destination));
    }

    /// <summary>
    /// The live Main.exe sits at the root, and the copy it is synced from sits under
    /// Data/SylaRixClient.
    /// </summary>
    static string Folder(string live, string mirror)
    {
        string folder = Given.Folder();
        Web.Write(Path.Combine(folder, "Main.exe"), live);
        Web.Write(Path.Combine(folder, "Data", "SylaRixClient", "Main.exe"), mirror);
        return folder;
    }

    [Fact]
    public void SyncMainRefusesABadDataCopy()
    {
        Manifest manifest = new Manifest { version = "v1", files = new List<FileEntry> { Entry(ClientFiles.MainPath, "new") } };
        // The data copy says "bad" while the manifest hashes "new", so SyncMain must refuse before
        // touching the live file.
        Assert.Throws<InvalidDataException>(() => ClientFiles.SyncMain(Folder("old", "bad"), manifest));
    }

    [Fact]
    public void SyncMainReplacesAChangedLiveMainAndKeepsThePrevious()
    {
        Manifest manifest = new Manifest { version = "v1", files = new List<FileEntry> { Entry(ClientFiles.MainPath, "new") } };
        string folder = Folder("old", "new");
        ClientFiles.SyncMain(folder, manifest);
        Assert.Equal("new", File.ReadAllText(Path.Combine(folder, "Main.exe")));
        Assert.Equal("old", File.ReadAllText(Path.Combine(folder, "Main.exe.sylarix-previous")));
    }

    [Fact]
    public void CleanLegacyDistributionRemovesOnlyUnchangedArtifacts()
    {
        string folder = Given.Folder();
        // The manifest records the contents each file was installed with, so a changed file can be
        // told from an untouched one.
        ClientFiles.SaveManifest(folder, new Manifest { version = "v1", files = new List<FileEntry> { Entry("Local/Item.bmd.bak", "x"), Entry("Local/update.log", "y"), Entry("Local/Item.bmd", "z") } });
        string bak = Web.Write(Path.Combine(folder, "Data", "Local", "Item.bmd.bak"), "x");
        string log = Web.Write(Path.Combine(folder, "Data", "Local", "update.log"), "changed by the player");
        string item = Web.Write(Path.Combine(folder, "Data", "Local", "Item.bmd"), "z");
        ClientFiles.CleanLegacyDistribution(folder);
        Assert.False(File.Exists(bak));
        Assert.True(File.Exists(log));
        // The .bak matches its entry and is removed, update.log was changed and stays, and
        // Item.bmd, though it matches, is not an old artifact and stays.
        Assert.True(File.Exists(item));
        Assert.Equal(ClientFiles.PlayerReadme, File.ReadAllText(Path.Combine(folder, "LEIA-ME-SYLARIX.txt")));
    }

    [Fact]
    public void PlayerErrorGivesDamagedDataItsOwnText()
    {
        Assert.Equal("Os arquivos precisam ser verificados. Tente novamente ou use Reparar.", ClientFiles.PlayerError(new InvalidDataException()));
    }
}
