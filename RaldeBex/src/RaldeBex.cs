/*
 * Runs a game launcher window that compares a remote manifest with the installed client, downloads
 * changed files into a staging folder, and lets the player start the game once the client is
 * current. When the window is shown, BeginUpdate runs UpdateClient on a worker thread while
 * CheckServer probes the game host; the worker sends progress back through Report and ShowVersion,
 * which hand the work to the UI thread with BeginInvoke. The busy, ready and cancellation fields
 * are shared by the buttons, the closing handler and the update run. If the launcher copy under
 * Data matches the manifest but the installed launcher does not, the running executable copies
 * itself to a temp helper, which Main starts in swap mode to replace and restart the launcher
 * after this process exits.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Diagnostics;
using System.IO;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Microsoft.Win32;

public sealed class RaldeBex : Form {
    /// <summary>
    /// Base folder for every client path, with no trailing separator. Trimming it also keeps the
    /// quoted argument built in StartSelfSwap from ending in a backslash right before the closing
    /// quote, which Windows argument parsing would read as an escaped quote.
    /// </summary>
    private readonly string folder =
        AppDomain.CurrentDomain.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar);
    private readonly Color gold = Color.FromArgb(234, 183, 98);
    private readonly Color ink = Color.FromArgb(238, 231, 219);
    private readonly Color muted = Color.FromArgb(175, 174, 180);
    private Label state, version, server, detail, percent;
    private ProgressBar progress;
    private Button play, update, repair, website;
    private ComboBox resolution, language;
    private CheckBox windowed;
    /// <summary>
    /// busy is true only while an update run is active; ready turns true only after a successful
    /// run and gates StartGame; languageChanged records whether the player picked a language since
    /// the last save.
    /// </summary>
    private bool busy, ready, languageChanged;
    private CancellationTokenSource cancellation;
    private Image art;

    public RaldeBex() {
        // Screens narrower than 1100 pixels get a stacked 520-wide layout with the art on top;
        // wider screens put the art and the controls side by side.
        bool compact = Screen.PrimaryScreen.WorkingArea.Width < 1100;
        Text = "SylaRix Online • Season 6";
        ClientSize = compact ? new Size(520, 995) : new Size(1080, 650);
        StartPosition = FormStartPosition.CenterScreen;
        FormBorderStyle = FormBorderStyle.FixedSingle;
        MaximizeBox = false;
        BackColor = Color.FromArgb(15, 16, 22);
        Font = new Font("Segoe UI", 10F);
        Icon = SystemIcons.Application;
        string image = Path.Combine(folder, "launcher-assets", "SylaRix-Loading.png");
        // Image.FromFile keeps the file locked while the image lives, so the image is copied into
        // a new Bitmap and the original is disposed. A missing or unreadable image leaves art
        // null, and HeroPanel then draws only its gradient.
        try { if (File.Exists(image)) using (Image raw = Image.FromFile(image)) art = new Bitmap(raw); }
        catch { }

        HeroPanel hero = new HeroPanel(art, compact);
        hero.SetBounds(0, 0, compact ? 520 : 690, compact ? 230 : 650);
        Controls.Add(hero);
        Panel panel = new Panel();
        panel.Location = compact ? new Point(0, 230) : new Point(690, 0);
        panel.Size = compact ? new Size(520, 765) : new Size(390, 650);
        panel.BackColor = Color.FromArgb(24, 25, 32);
        Controls.Add(panel);
        Panel content = new Panel();
        // The content column is 390 wide in both layouts; in the 520-wide compact panel it is
        // offset by (520 - 390) / 2 = 65 to center it.
        content.Location = compact ? new Point(65, 0) : new Point(0, 0);
        content.Size = new Size(390, 625);
        content.BackColor = panel.BackColor;
        panel.Controls.Add(content);

        content.Controls.Add(Label("SYLARIX", 29, 27, 320, 55, 29, ink, true));
        content.Controls.Add(Label("SEASON 6  •  EPISODE 3", 32, 80, 320, 26, 10, gold, true));
        content.Controls.Add(Label("SUA JORNADA COMEÇA AQUI", 32, 120, 320, 32, 11, ink, true));
        server = Label("●  Verificando servidor...", 32, 160, 320, 26, 10, muted, false);
        content.Controls.Add(server);
        version = Label("Versão local: verificando", 32, 195, 320, 28, 9, muted, false);
        content.Controls.Add(version);
        content.Controls.Add(Label("ATUALIZAÇÃO", 32, 255, 320, 24, 10, gold, true));
        state = Label("Preparando o launcher...", 32, 288, 326, 48, 11, ink, true);
        content.Controls.Add(state);
        detail = Label("", 32, 331, 326, 42, 9, muted, false);
        content.Controls.Add(detail);
        progress = new ProgressBar { Location = new Point(32, 385), Size = new Size(326, 13),
            Style = ProgressBarStyle.Continuous };
        content.Controls.Add(progress);
        percent = Label("", 32, 404, 326, 24, 9, gold, true);
        content.Controls.Add(percent);
        play = Button("JOGAR AGORA", 32, 445, 326, 52, Color.FromArgb(168, 44, 43));
        play.Enabled = false;
        content.Controls.Add(play);
        update = Button("ATUALIZAR", 32, 509, 157, 42, Color.FromArgb(60, 66, 83));
        content.Controls.Add(update);
        repair = Button("REPARAR", 201, 509, 157, 42, Color.FromArgb(60, 66, 83));
        content.Controls.Add(repair);
        website = Button("SITE DO SYLARIX", 32, 570, 326, 35,
            Color.FromArgb(34, 36, 46));
        content.Controls.Add(website);

        // Play ignores the busy flag here because StartGame checks ready and busy itself.
        play.Click += delegate { StartGame(); };
        update.Click += delegate { if (!busy) BeginUpdate(false); };
        repair.Click += delegate { if (!busy) BeginUpdate(true); };
        website.Click += delegate {
            try { Process.Start("https://game-portal.example"); } catch { }
        };
        // A normal update and the server probe both start as soon as the window appears, so Play
        // stays disabled until that first run succeeds.
        Shown += delegate { BeginUpdate(false); CheckServer(); };
        // While an update runs, closing only requests cancellation and keeps the window open. Once
        // BeginUpdate clears busy, a later close goes through.
        FormClosing += delegate(object sender, FormClosingEventArgs e) {
            if (busy && cancellation != null) {
                cancellation.Cancel();
                e.Cancel = true;
            }
        };
        // In the compact layout the settings sit under the buttons inside the right-hand panel;
        // otherwise they are drawn over the lower part of the art.
        CreateSettingsPanel(compact ? panel : hero, compact);
    }

    /// <summary>
    /// Builds a label with a transparent background, so it shows the color of whatever panel it is
    /// added to.
    /// </summary>
    private static Label Label(string value, int x, int y, int w, int h,
        float size, Color color, bool bold) {
        Label l = new Label();
        l.Text = value; l.Location = new Point(x, y); l.Size = new Size(w, h);
        l.ForeColor = color; l.BackColor = Color.Transparent;
        l.Font = new Font("Segoe UI", size, bold ? FontStyle.Bold : FontStyle.Regular);
        return l;
    }

    private static Button Button(string value, int x, int y, int w, int h,
        Color color) {
        Button b = new Button();
        b.Text = value; b.Location = new Point(x, y); b.Size = new Size(w, h);
        b.BackColor = color; b.ForeColor = Color.White;
        b.FlatStyle = FlatStyle.Flat;
        b.Font = new Font("Segoe UI", 10F, FontStyle.Bold);
        b.Cursor = Cursors.Hand;
        b.FlatAppearance.BorderSize = 0;
        return b;
    }

    /// <summary>
    /// Fills the resolution, window-mode and language controls from the game's registry config.
    /// CreateSubKey creates the key if it is missing, so the defaults apply on a first run.
    /// </summary>
    private void CreateSettingsPanel(Control parent, bool compact) {
        Panel settings = new Panel();
        settings.Location = compact ? new Point(20, 625) : new Point(29, 512);
        settings.Size = compact ? new Size(480, 115) : new Size(628, 110);
        settings.BackColor = Color.FromArgb(220, 13, 14, 20);
        parent.Controls.Add(settings);
        settings.Controls.Add(Label("CONFIGURAÇÃO DO JOGO", 18, 10, 310, 25, 10, gold, true));
        settings.Controls.Add(Label("Resolução", 18, 47, 78, 25, 9, ink, false));
        resolution = new ComboBox { Location = new Point(97, 42), Size = new Size(170, 28),
            DropDownStyle = ComboBoxStyle.DropDownList };
        // Each registry resolution code pairs with the display string at the same index in values;
        // SaveSettings relies on the same code order.
        int[] codes = {1, 2, 3, 4, 5, 7, 8};
        string[] values = {"800 × 600", "1024 × 768", "1280 × 1024", "1366 × 768",
            "1440 × 900", "1680 × 1050", "1920 × 1080"};
        // If the stored code matches no entry, index 3 stays selected; that is also where the
        // default stored value of 4 lands.
        int selected = 3;
        using (RegistryKey key = Registry.CurrentUser.CreateSubKey("Software\\Webzen\\Mu\\Config")) {
            int current = Convert.ToInt32(key.GetValue("Resolution", 4));
            for (int i = 0; i < codes.Length; i++) if (codes[i] == current) selected = i;
            windowed = new CheckBox { Text = "Modo janela",
                Checked = Convert.ToInt32(key.GetValue("WindowMode", 1)) != 0,
                Location = new Point(282, 44), Size = new Size(135, 29),
                ForeColor = ink, BackColor = Color.Transparent };
        }
        for (int i = 0; i < values.Length; i++) resolution.Items.Add(values[i]);
        resolution.SelectedIndex = selected;
        settings.Controls.Add(resolution); settings.Controls.Add(windowed);
        Button save = Button("SALVAR", compact ? 340 : 480, compact ? 79 : 39,
            compact ? 120 : 125, compact ? 28 : 36,
            Color.FromArgb(75, 83, 78));
        save.Click += delegate { SaveSettings(); state.Text = "Configurações salvas."; };
        settings.Controls.Add(save);
        settings.Controls.Add(Label("Idioma", 18, 81, 78, 23, 9, ink, false));
        language = new ComboBox { Location = new Point(97, 77), Size = new Size(170, 26),
            DropDownStyle = ComboBoxStyle.DropDownList };
        language.Items.AddRange(new object[] {"Português (Brasil)", "English",
            "Español", "Tiếng Việt"});
        string[] languageCodes = {"Por", "Eng", "Spn", "Vtm"};
        using (RegistryKey key = Registry.CurrentUser.CreateSubKey("Software\\Webzen\\Mu\\Config")) {
            // An unknown or missing language code gives IndexOf -1, which falls back to the first
            // entry.
            int languageIndex = Array.IndexOf(languageCodes,
                Convert.ToString(key.GetValue("LangSelection", "Por")));
            language.SelectedIndex = languageIndex < 0 ? 0 : languageIndex;
        }
        settings.Controls.Add(language);
        // Only a user change after loading sets the flag. SaveSettings then writes the combo's
        // choice instead of reloading the registry value.
        language.SelectedIndexChanged += delegate { languageChanged = true; };
    }

    /// <summary>
    /// Writes the resolution code, window mode and language code back to the registry. StartGame
    /// calls it before every launch, so the game reads the choices shown in the window.
    /// </summary>
    private void SaveSettings() {
        int[] codes = {1, 2, 3, 4, 5, 7, 8};
        using (RegistryKey key = Registry.CurrentUser.CreateSubKey("Software\\Webzen\\Mu\\Config")) {
            string[] languageCodes = {"Por", "Eng", "Spn", "Vtm"};
            // If the player did not touch the language box, the value now in the registry is
            // loaded into the box first, so a change made there since startup is kept. An unknown
            // stored code leaves the box as it is.
            if (!languageChanged) {
                int current = Array.IndexOf(languageCodes,
                    Convert.ToString(key.GetValue("LangSelection", "Por")));
                if (current >= 0) language.SelectedIndex = current;
            }
            // Math.Max guards against a SelectedIndex of -1, which would otherwise index outside
            // the code array.
            key.SetValue("LangSelection", languageCodes[Math.Max(0, language.SelectedIndex)],
                RegistryValueKind.String);
            languageChanged = false;
            key.SetValue("Resolution", codes[Math.Max(0, resolution.SelectedIndex)],
                RegistryValueKind.DWord);
            key.SetValue("WindowMode", windowed.Checked ? 1 : 0, RegistryValueKind.DWord);
        }
    }

    /// <summary>
    /// Runs a blocking TCP connect on a pool thread so the UI stays responsive, then colors the
    /// status label green or red.
    /// </summary>
    private async void CheckServer() {
        bool online = await Task.Factory.StartNew(() => {
            using (TcpClient client = new TcpClient()) {
                try {
                    IAsyncResult result = client.BeginConnect(TalriRio.ClientFiles.GameHost, 63000, null, null);
                    // A connection that is not finished within 1500 ms counts as offline; any
                    // connect error also returns false.
                    if (!result.AsyncWaitHandle.WaitOne(1500)) return false;
                    client.EndConnect(result);
                    return true;
                } catch { return false; }
            }
        });
        // The window can close while the probe waits, and touching disposed labels would throw.
        if (IsDisposed) return;
        server.Text = online ? "●  Servidor online" : "●  Servidor indisponível";
        server.ForeColor = online ? Color.FromArgb(119, 218, 158) :
            Color.FromArgb(238, 135, 113);
    }

    /// <summary>
    /// Drives one update or repair run. It disables the action buttons, runs UpdateClient off the
    /// UI thread, and turns the outcome into status text. Cancellation and every other error leave
    /// ready false, so Play stays disabled.
    /// </summary>
    private async void BeginUpdate(bool fullRepair) {
        if (busy) return;
        busy = true; ready = false;
        // A new token source each run, so a cancellation requested during an earlier run does not
        // affect this one.
        cancellation = new CancellationTokenSource();
        play.Enabled = false; update.Enabled = false; repair.Enabled = false;
        state.Text = fullRepair ? "Verificando todos os arquivos..." :
            "Verificando atualizações...";
        detail.Text = "Conectando ao servidor";
        progress.Value = 0; percent.Text = "";
        try {
            // Cancellation from ThrowIfCancellationRequested inside UpdateClient comes out of the
            // await as an OperationCanceledException and lands in the first catch.
            bool needsSwap = await Task.Factory.StartNew(delegate {
                return UpdateClient(fullRepair, cancellation.Token);
            }, cancellation.Token);
            // busy is cleared before StartSelfSwap so that its Close is not blocked by the
            // FormClosing handler.
            busy = false;
            if (needsSwap) {
                StartSelfSwap();
                return;
            }
            ready = true;
            state.Text = "Cliente atualizado e pronto.";
            detail.Text = "Você já pode entrar no SylaRix.";
            progress.Value = 100; percent.Text = "100%";
            play.Enabled = true;
        } catch (OperationCanceledException) {
            busy = false;
            state.Text = "Atualização interrompida.";
            detail.Text = "Clique em Atualizar para tentar novamente.";
        } catch (Exception ex) {
            busy = false;
            state.Text = "Não foi possível atualizar.";
            detail.Text = TalriRio.ClientFiles.PlayerError(ex);
        } finally {
            // finally also runs after the self-swap return. The buttons are re-enabled only if the
            // window still exists.
            if (!IsDisposed) { update.Enabled = true; repair.Enabled = true; }
        }
    }

    /// <summary>
    /// Called from the worker thread. It posts the update to the UI thread, and skips it when there
    /// is no window handle, because BeginInvoke needs one.
    /// </summary>
    private void Report(string phase, string info, int value) {
        if (IsDisposed || !IsHandleCreated) return;
        BeginInvoke(new Action(delegate {
            state.Text = phase;
            detail.Text = info;
            // Clamps to the progress bar's 0 to 100 range, so rounding in the callers cannot
            // throw.
            progress.Value = Math.Max(0, Math.Min(100, value));
            percent.Text = progress.Value + "%";
        }));
    }

    /// <summary>
    /// Brings the Data folder in line with the remote manifest. It returns true only when the
    /// manifest lists a launcher, the installed RaldeBex.exe does not match it, and the copy inside
    /// Data does, which is the case where a self-swap can proceed.
    /// </summary>
    private bool UpdateClient(bool fullRepair, CancellationToken token) {
        TalriRio.ClientFiles.CleanLegacyDistribution(folder);
        TalriRio.Manifest manifest = TalriRio.ClientFiles
            .GetManifest(TalriRio.ClientFiles.UpdateBase);
        TalriRio.Manifest local = TalriRio.ClientFiles.LoadLocalManifest(folder);
        string target = Path.Combine(folder, "Data");
        string versionFile = Path.Combine(folder, ".sylarix_data_version");
        // A missing version file gives an empty string, which never equals the manifest version,
        // so the quick path is skipped.
        string currentVersion = File.Exists(versionFile) ? File.ReadAllText(versionFile).Trim() : "";
        TalriRio.FileEntry executable = TalriRio.ClientFiles.Find(manifest,
            TalriRio.ClientFiles.MainPath);
        TalriRio.FileEntry launcher = null;
        // Case-insensitive search; if the path appears more than once, the last entry wins.
        foreach (TalriRio.FileEntry candidate in manifest.files) {
            if (string.Equals(candidate.path, TalriRio.ClientFiles.LauncherPath,
                    StringComparison.OrdinalIgnoreCase))
                launcher = candidate;
        }
        // A quick start relies on the versioned local manifest and the game's entry point;
        // the complete Data tree is checked only for a first installation or a repair.
        if (!fullRepair && currentVersion == manifest.version && local != null &&
                TalriRio.ClientFiles.Matches(Path.Combine(folder, "Main.exe"), executable) &&
                Directory.Exists(Path.Combine(target, "Local", "Por"))) {
            ShowVersion(manifest.version);
            Report("Cliente atualizado e pronto.", "Versão " + manifest.version, 100);
            // Requiring the Data copy to match means a swap never starts from a launcher file that
            // is incomplete or outdated.
            return launcher != null && !TalriRio.ClientFiles.Matches(
                Path.Combine(folder, "RaldeBex.exe"), launcher) &&
                TalriRio.ClientFiles.Matches(TalriRio.ClientFiles.Inside(
                target, TalriRio.ClientFiles.LauncherPath), launcher);
        }
        // Keyed case-insensitively so lookups agree with the Windows file system; duplicate paths
        // keep the last entry.
        Dictionary<string, TalriRio.FileEntry> localFiles =
            new Dictionary<string, TalriRio.FileEntry>(StringComparer.OrdinalIgnoreCase);
        if (local != null && local.files != null) foreach (TalriRio.FileEntry localFile in local.files)
            localFiles[localFile.path] = localFile;
        List<TalriRio.FileEntry> changed = new List<TalriRio.FileEntry>();
        int checkedFiles = 0;
        foreach (TalriRio.FileEntry file in manifest.files) {
            token.ThrowIfCancellationRequested();
            string current = TalriRio.ClientFiles.Inside(target, file.path);
            TalriRio.FileEntry oldFile;
            // A file counts as changed when the previous manifest lacks it or lists a different
            // hash; the hex strings are compared ignoring case.
            bool versionDiffers = !localFiles.TryGetValue(file.path, out oldFile) ||
                !string.Equals(oldFile.sha256, file.sha256, StringComparison.OrdinalIgnoreCase);
            // A size mismatch is treated like a missing file without reading the contents.
            bool missing = !File.Exists(current) || new FileInfo(current).Length != file.size;
            // Only a repair pays for the full Matches check on every file that is present and has
            // the right size.
            if (fullRepair && !missing) missing = !TalriRio.ClientFiles.Matches(current, file);
            if (versionDiffers || missing) changed.Add(file);
            checkedFiles++;
            // Verification covers the first 10% of the bar, the part below the download phase, and
            // reports every 150 files only on a repair. For example, 300 of 600 files checked shows
            // 300 * 10 / 600 = 5%.
            if (fullRepair && checkedFiles % 150 == 0) Report("Verificando os arquivos",
                checkedFiles + " / " + manifest.files.Count,
                checkedFiles * 10 / manifest.files.Count);
        }
        // With nothing to download, Main and the local manifest are still synced, so the next
        // start can take the quick path.
        if (changed.Count == 0) {
            TalriRio.ClientFiles.SyncMain(folder, manifest);
            TalriRio.ClientFiles.SaveManifest(folder, manifest);
            ShowVersion(manifest.version);
            return launcher != null && !TalriRio.ClientFiles.Matches(
                Path.Combine(folder, "RaldeBex.exe"), launcher) &&
                TalriRio.ClientFiles.Matches(TalriRio.ClientFiles.Inside(target,
                TalriRio.ClientFiles.LauncherPath), launcher);
        }
        // A unique staging folder per run, so downloads never overwrite live files until every one
        // has been fetched and verified.
        string staging = Path.Combine(folder, ".sylarix-download-" + Guid.NewGuid().ToString("N"));
        long total = 0; foreach (TalriRio.FileEntry file in changed) total += file.size;
        long baseDone = 0;
        try {
            Directory.CreateDirectory(staging);
            for (int i = 0; i < changed.Count; i++) {
                token.ThrowIfCancellationRequested();
                TalriRio.FileEntry file = changed[i];
                string temp = TalriRio.ClientFiles.Inside(staging, file.path);
                // Bytes finished before this file. The callback adds its own progress to it. For
                // example, with 1000 bytes in total, 400 already done and 100 received, the bar
                // shows 10 + 500 * 75 / 1000 = 47%.
                long fileBase = baseDone;
                TalriRio.ClientFiles.Download(TalriRio.ClientFiles.FileUrl(
                    TalriRio.ClientFiles.UpdateBase, file.path), temp,
                    delegate(long done, long size) {
                        Report("Baixando atualizações", (i + 1) + " / " + changed.Count + " • " +
                            file.path, (int)(10 + (fileBase + done) * 75 / Math.Max(1, total)));
                    }, token);
                // Each download must match its manifest entry before the next starts; one bad file
                // aborts the run, and nothing has been applied yet.
                if (!TalriRio.ClientFiles.Matches(temp, file))
                    throw new InvalidDataException("Falha de integridade: " + file.path);
                baseDone += file.size;
            }
            // The published version is checked again before applying, so files from
            // a release replaced during the download are never mixed in.
            if (TalriRio.ClientFiles.GetString(
                    TalriRio.ClientFiles.UpdateBase + "/version.txt").Trim() != manifest.version)
                throw new InvalidDataException("Nova versão publicada durante o download. Tente novamente.");
            // Applying covers 85% to 98% of the bar. With 40 files, the report after the twentieth
            // file (i = 19) shows 85 + 20 * 13 / 40 = 91%. BeginUpdate sets the final 100%.
            for (int i = 0; i < changed.Count; i++) {
                token.ThrowIfCancellationRequested();
                TalriRio.FileEntry file = changed[i];
                string temp = TalriRio.ClientFiles.Inside(staging, file.path);
                string old = TalriRio.ClientFiles.Inside(target, file.path);
                Directory.CreateDirectory(Path.GetDirectoryName(old));
                // File.Replace for files that already exist and File.Move for new ones; both move
                // the staged copy, so the staging folder is left empty.
                if (File.Exists(old)) File.Replace(temp, old, null); else File.Move(temp, old);
                // Reports every 20th file and the last one, to limit the number of UI posts.
                if (i % 20 == 0 || i + 1 == changed.Count) Report("Aplicando atualização",
                    (i + 1) + " / " + changed.Count + " arquivos", 85 + (i + 1) * 13 / changed.Count);
            }
            TalriRio.ClientFiles.SyncMain(folder, manifest);
            TalriRio.ClientFiles.SaveManifest(folder, manifest);
            ShowVersion(manifest.version);
            return launcher != null && !TalriRio.ClientFiles.Matches(
                Path.Combine(folder, "RaldeBex.exe"), launcher) &&
                TalriRio.ClientFiles.Matches(TalriRio.ClientFiles.Inside(target,
                TalriRio.ClientFiles.LauncherPath), launcher);
        } finally {
            // Runs on success, on failure and on cancellation, so partial downloads are removed. A
            // delete failure is ignored so it cannot hide the real outcome.
            try { if (Directory.Exists(staging)) Directory.Delete(staging, true); } catch { }
        }
    }

    /// <summary>
    /// Posted to the UI thread like Report, because UpdateClient calls it from the worker.
    /// </summary>
    private void ShowVersion(string text) {
        if (IsDisposed || !IsHandleCreated) return;
        BeginInvoke(new Action(delegate {
            version.Text = "Versão local: " + text;
        }));
    }

    /// <summary>
    /// On success the launcher closes after starting the game; on failure it stays open and shows
    /// the error.
    /// </summary>
    private void StartGame() {
        if (!ready || busy) return;
        try {
            SaveSettings();
            TalriRio.ClientFiles.LaunchGame(folder);
            Close();
        } catch (Exception exception) {
            MessageBox.Show(this, TalriRio.ClientFiles.PlayerError(exception),
                "SylaRix", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
    }

    /// <summary>
    /// A running executable cannot be overwritten, so a temp copy of it does the swap after this
    /// process exits. The helper gets the folder and this process id as arguments.
    /// </summary>
    private void StartSelfSwap() {
        try {
            string helper = Path.Combine(Path.GetTempPath(),
                "RaldeBexHelper-" + Guid.NewGuid().ToString("N") + ".exe");
            // A unique temp name per run, so a leftover helper from an earlier swap cannot block
            // the copy.
            File.Copy(Application.ExecutablePath, helper, true);
            ProcessStartInfo info = new ProcessStartInfo(helper, "--swap-launcher \"" + folder +
                "\" " + Process.GetCurrentProcess().Id);
            info.WorkingDirectory = folder; info.UseShellExecute = false;
            info.CreateNoWindow = true; info.WindowStyle = ProcessWindowStyle.Hidden;
            Process.Start(info);
            Close();
        } catch (Exception ex) {
            state.Text = "Falha ao atualizar o launcher.";
            detail.Text = TalriRio.ClientFiles.PlayerError(ex);
        }
    }

    /// <summary>
    /// Entry for the helper process. It waits for the old launcher to exit, then copies the Data
    /// launcher over RaldeBex.exe and starts it.
    /// </summary>
    private static void SwapLauncher(string folder, int priorPid) {
        // Waits at most 15 seconds. A process that has already exited makes GetProcessById throw,
        // and that is ignored.
        try { Process.GetProcessById(priorPid).WaitForExit(15000); } catch { }
        string source = TalriRio.ClientFiles.Inside(Path.Combine(folder, "Data"),
            TalriRio.ClientFiles.LauncherPath);
        string target = Path.Combine(folder, "RaldeBex.exe");
        // Up to 20 attempts 500 ms apart, which covers about 10 seconds of file locks. If every
        // attempt fails, no launcher is started and the helper simply ends.
        for (int attempt = 0; attempt < 20; attempt++) {
            try {
                string newFile = target + ".sylarix-new";
                File.Copy(source, newFile, true);
                // The previous launcher is kept beside the new one under the .sylarix-previous
                // name.
                if (File.Exists(target)) File.Replace(newFile, target, target + ".sylarix-previous");
                else File.Move(newFile, target);
                // Starting the new launcher inside the try means a failed start is retried too;
                // the loop ends only after a successful start.
                Process.Start(new ProcessStartInfo(target) { WorkingDirectory = folder });
                break;
            } catch { Thread.Sleep(500); }
        }
    }

    [STAThread]
    public static void Main(string[] args) {
        // Exactly three arguments with the swap flag select helper mode, with no window. A process
        // id that does not parse ends the helper without doing anything.
        if (args.Length == 3 && args[0] == "--swap-launcher") {
            int pid;
            if (int.TryParse(args[2], out pid)) SwapLauncher(args[1], pid);
            return;
        }
        Application.EnableVisualStyles();
        Application.SetCompatibleTextRenderingDefault(false);
        Application.Run(new RaldeBex());
    }

    /// <summary>
    /// Paints the artwork side: a dark gradient, a cropped part of the art, a darkening overlay and
    /// the gold accents. DoubleBuffered avoids flicker while repainting.
    /// </summary>
    private sealed class HeroPanel : Panel {
        private readonly Image art;
        private readonly bool compact;
        public HeroPanel(Image image, bool small) { art = image; compact = small; DoubleBuffered = true; }
        protected override void OnPaint(PaintEventArgs e) {
            base.OnPaint(e);
            Graphics g = e.Graphics;
            g.SmoothingMode = SmoothingMode.AntiAlias;
            using (LinearGradientBrush brush = new LinearGradientBrush(ClientRectangle,
                    Color.FromArgb(49, 16, 16), Color.Black, 90F))
                g.FillRectangle(brush, ClientRectangle);
            if (art != null) {
                // The compact layout crops a tall strip from the right of the image, the wide
                // layout the left 72%. For a 1000 x 600 image, compact uses the source rectangle
                // (670, 0, 320, 372).
                Rectangle source = compact ? new Rectangle(
                    (int)(art.Width * .67), 0, (int)(art.Width * .32), (int)(art.Height * .62)) :
                    new Rectangle(0, 0, (int)(art.Width * .72), art.Height);
                g.DrawImage(art, ClientRectangle, source, GraphicsUnit.Pixel);
                // The overlay's alpha grows from 20 to 210 toward the bottom, darkening the lower
                // area where the heading and settings are drawn.
                using (LinearGradientBrush overlay = new LinearGradientBrush(ClientRectangle,
                        Color.FromArgb(20, 0, 0, 0), Color.FromArgb(210, 0, 0, 0), 90F))
                    g.FillRectangle(overlay, ClientRectangle);
            }
            using (Font heading = new Font("Georgia", 27, FontStyle.Bold))
            using (SolidBrush white = new SolidBrush(Color.White))
            using (SolidBrush gold = new SolidBrush(Color.FromArgb(234, 183, 98))) {
                // The compact panel is 230 high, so only a gold line is drawn just above its
                // bottom edge; the heading appears only in the wide layout.
                if (compact) g.FillRectangle(gold, 24, 207, 230, 3);
                else {
                    g.DrawString("UM MUNDO PARA CONQUISTAR", heading, white, 27, 433);
                    g.FillRectangle(gold, 33, 484, 250, 3);
                }
            }
        }
    }
}
