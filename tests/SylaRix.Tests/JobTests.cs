/*
 * Drives the installer and the launcher through whole jobs against the local HTTP server in Web:
 * each test publishes a client folder, installs or updates into a fresh scratch folder, then
 * checks files, version markers and registry values. Private members of SylaRixInstaller and the
 * launcher form are reached by name through Given.Call, Given.Field and Given.Set, so renaming one
 * of them fails at run time, not at compile time. The launcher assembly is referenced under the
 * extern alias launcher, so its form and its TalriRio.ClientFiles are named with launcher:: to
 * keep them apart from the TalriRio types named without it.
 */
extern alias launcher;
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;
using TalriRio;
using Xunit;
using Launcher = launcher::RaldeBex;

/// <summary>Each job of the installer and the launcher, through their own classes, against Web.</summary>
public class JobTests
{
    /// <summary>
    /// Key under the current user that the installer and the launcher write, and that the Main.exe
    /// these tests build reads back.
    /// </summary>
    const string Config = @"Software\Webzen\Mu\Config";

    /// <summary>
    /// Publishes the client first so /updates serves it, then runs the installer's private Install
    /// into a new Game folder; the 7 is the value the first test later expects to find as
    /// Resolution.
    /// </summary>
    static string Install(string client, out Manifest manifest)
    {
        manifest = Web.Publish(client);
        string game = Path.Combine(Given.Folder(), "Game");
        Given.Call(new SylaRixInstaller(), "Install", game, false, 7, false, CancellationToken.None);
        return game;
    }

    /// <summary>
    /// Setting the private field folder makes the form's jobs act on the given install.
    /// </summary>
    static Launcher At(string folder)
    {
        Launcher form = new Launcher();
        Given.Set(form, "folder", folder);
        return form;
    }

    /// <summary>
    /// The tests expect false after a change to data only, and true once a different RaldeBex.exe
    /// is published.
    /// </summary>
    static bool Update(string folder, bool repair)
    {
        return (bool)Given.Call(At(folder), "UpdateClient", repair, CancellationToken.None);
    }

    /// <summary>
    /// Pumps the Windows Forms message queue between polls every 20 ms, so work the form hands back
    /// to its own thread can finish; done() is checked once more after the deadline, so a condition
    /// met at the last moment still counts.
    /// </summary>
    static bool Within(int seconds, Func<bool> done)
    {
        for (DateTime until = DateTime.Now.AddSeconds(seconds); !done() && DateTime.Now < until; Thread.Sleep(20)) Application.DoEvents();
        return done();
    }

    [Fact]
    public void InstallUnpacksVerifiesAndConfiguresTheClient()
    {
        // The false argument means no exception when the key is already absent, so each run starts
        // without values left by an earlier one.
        Registry.CurrentUser.DeleteSubKeyTree(Config, false);
        Manifest manifest;
        string game = Install(Given.Client(), out manifest);
        foreach (FileEntry file in manifest.files) Assert.True(ClientFiles.Matches(Path.Combine(game, "Data", file.path), file), file.path);
        MemoryStream embedded = new MemoryStream();
        using (Stream resource = typeof(SylaRixInstaller).Assembly.GetManifestResourceStream("TalriRioLauncher")) resource.CopyTo(embedded);
        Assert.Equal(embedded.ToArray(), File.ReadAllBytes(Path.Combine(game, "RaldeBex.exe")));
        Assert.Equal(File.ReadAllBytes(Given.GameClient), File.ReadAllBytes(Path.Combine(game, "Main.exe")));
        Assert.Equal(manifest.version, ClientFiles.LoadLocalManifest(game).version);
        Assert.Equal(manifest.version, File.ReadAllText(Path.Combine(game, ".sylarix_data_version")));
        Assert.True(File.Exists(Path.Combine(game, ".sylarix_installed")));
        using (RegistryKey key = Registry.CurrentUser.OpenSubKey(Config))
        {
            Assert.Equal(7, key.GetValue("Resolution"));
            Assert.Equal(0, key.GetValue("WindowMode"));
            Assert.Equal("Por", key.GetValue("LangSelection"));
        }
        // Staging folders named Game.sylarix-install-* beside Game must be gone once the install
        // succeeds.
        Assert.Empty(Directory.GetDirectories(Path.GetDirectoryName(game), "Game.sylarix-install-*"));
    }

    [Fact]
    public void InstallRefusesACorruptedDataEntryAndLeavesNoStaging()
    {
        string client = Given.Client(), data = Path.Combine(client, "Data");
        Web.Publish(client);
        // "DATA 200" has the same 8 bytes as the published "data 200", so only the hash in the
        // manifest can catch the change once data.zip is served again.
        File.WriteAllText(Path.Combine(data, "World2", "Object200.bmd"), "DATA 200");
        Web.Serve("/updates/data.zip", Web.Zip(data, "Data/", Web.Files(data)));
        string game = Path.Combine(Given.Folder(), "Game");
        Assert.Throws<InvalidDataException>(() => Given.Call(new SylaRixInstaller(), "Install", game, false, 4, true, CancellationToken.None));
        Assert.Empty(Directory.GetDirectories(Path.GetDirectoryName(game), "Game.sylarix-install-*"));
    }

    [Fact]
    public void UpdateFetchesOnlyTheChangedFile()
    {
        Manifest old;
        string client = Given.Client(), game = Install(client, out old);
        File.WriteAllText(Path.Combine(client, "Data", "World3", "Object300.bmd"), "new data for 300");
        Manifest manifest = Web.Publish(client);
        // Publish clears the request log, so Taken lists only what this update fetched: a single
        // per-file download.
        Assert.False(Update(game, false));
        Assert.Equal(new[] { "/updates/files/World3/Object300.bmd" }, Web.Taken("/updates/files/"));
        Assert.Equal("new data for 300", File.ReadAllText(Path.Combine(game, "Data", "World3", "Object300.bmd")));
        Assert.Equal(manifest.version, ClientFiles.LoadLocalManifest(game).version);
        Assert.Equal(manifest.version, File.ReadAllText(Path.Combine(game, ".sylarix_data_version")));
    }

    [Fact]
    public void QuickStartLeavesAFileThatRepairFetchesAgain()
    {
        Manifest manifest;
        string game = Install(Given.Client(), out manifest), file = Path.Combine(game, "Data", "World5", "Object500.bmd");
        // Same length as the published "data 500": the plain update leaves it, the repair fetches
        // it, one request in total.
        File.WriteAllText(file, "DATA 500");
        Update(game, false);
        Assert.Equal("DATA 500", File.ReadAllText(file));
        Update(game, true);
        Assert.Equal("data 500", File.ReadAllText(file));
        Assert.Single(Web.Taken("/updates/files/"));
    }

    [Fact]
    public void TheLauncherSwapsInItsPublishedVersion()
    {
        Manifest manifest;
        string client = Given.Client(), game = Install(client, out manifest);
        // Publishing the built Main.exe as RaldeBex.exe makes the published launcher differ from
        // the installed one.
        File.Copy(Given.GameClient, Path.Combine(client, "Data", "SylaRixClient", "RaldeBex.exe"), true);
        Web.Publish(client);
        Assert.True(Update(game, false));
        Launcher.Main(new[] { "--swap-launcher", game, Int32.MaxValue.ToString() });
        Assert.Equal(File.ReadAllBytes(Given.GameClient), File.ReadAllBytes(Path.Combine(game, "RaldeBex.exe")));
        // The launcher being replaced is kept with the .sylarix-previous suffix; this assert also
        // needs the installer's embedded launcher to equal the built RaldeBex.exe.
        Assert.Equal(File.ReadAllBytes(Given.Launcher), File.ReadAllBytes(Path.Combine(game, "RaldeBex.exe.sylarix-previous")));
    }

    [Fact]
    public void GameSettingsAreSavedAndReadBack()
    {
        Registry.CurrentUser.DeleteSubKeyTree(Config, false);
        Launcher form = new Launcher();
        // The three fields are set directly so only SaveSettings decides what is stored: index 5
        // becomes Resolution 7, unchecked becomes WindowMode 0, language index 1 becomes "Eng".
        Given.Field<ComboBox>(form, "resolution").SelectedIndex = 5;
        Given.Field<CheckBox>(form, "windowed").Checked = false;
        Given.Field<ComboBox>(form, "language").SelectedIndex = 1;
        Given.Call(form, "SaveSettings");
        using (RegistryKey key = Registry.CurrentUser.OpenSubKey(Config))
        {
            Assert.Equal(7, key.GetValue("Resolution"));
            Assert.Equal(0, key.GetValue("WindowMode"));
            Assert.Equal("Eng", key.GetValue("LangSelection"));
        }
        // A second form must load the same three values back into its controls.
        Launcher again = new Launcher();
        Assert.Equal(5, Given.Field<ComboBox>(again, "resolution").SelectedIndex);
        Assert.False(Given.Field<CheckBox>(again, "windowed").Checked);
        Assert.Equal(1, Given.Field<ComboBox>(again, "language").SelectedIndex);
    }

    /// <summary>
    /// Waits up to 10 s for CheckServer to change the label; if it never changes, the old text is
    /// returned and the caller's Contains fails.
    /// </summary>
    static string Probe()
    {
        Launcher form = new Launcher();
        Label server = Given.Field<Label>(form, "server");
        string before = server.Text;
        Given.Call(form, "CheckServer");
        Within(10, () => server.Text != before);
        return server.Text;
    }

    [Fact]
    public void ServerStatusFollowsTheGameHost()
    {
        TcpListener game = new TcpListener(IPAddress.Loopback, 63000);
        game.Start();
        try { Assert.Contains("Servidor online", Probe()); }
        finally { game.Stop(); }
        Assert.Contains("Servidor indisponível", Probe());
    }

    [Fact]
    public void PlayStartsTheGameOnlyAfterASuccessfulUpdate()
    {
        string game = Given.Folder(), log = Path.Combine(game, "Main.log");
        File.Copy(Given.GameClient, Path.Combine(game, "Main.exe"));
        Launcher form = At(game);
        Given.Call(form, "StartGame");
        // Without ready set, StartGame must not start Main.exe, so no Main.log appears within 2 s.
        Assert.False(Within(2, () => File.Exists(log)));
        Given.Set(form, "ready", true);
        Given.Call(form, "StartGame");
        // Main.exe writes Main.log in its working directory, so finding it here also shows the
        // game is started with the game folder as its working directory.
        Assert.True(Within(20, () => File.Exists(log)));
        // An empty folder has no client to start, and PlayerError turns that exception into the
        // player text checked below.
        FileNotFoundException missing = Assert.Throws<FileNotFoundException>(() => launcher::TalriRio.ClientFiles.LaunchGame(Given.Folder()));
        Assert.Equal("Não foi possível acessar os arquivos. Confira o espaço livre e feche o jogo.", launcher::TalriRio.ClientFiles.PlayerError(missing));
    }
}
