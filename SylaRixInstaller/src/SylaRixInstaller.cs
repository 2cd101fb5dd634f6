/*
 * Runs a four-page Windows Forms installer: welcome, options, progress and finish. Next() moves
 * between pages and, on the options page, checks the chosen folder, reads the user's choices and
 * runs Install on a background task. Install downloads two archives into a temporary folder beside
 * the destination, extracts and checks them, copies the result into place, then writes the
 * launcher, registry settings and an optional desktop shortcut. The background work reaches the UI
 * only through Report, which marshals updates back to the form thread. The busy flag and the
 * cancellation source together decide whether Cancel or closing the window stops the install or
 * closes the form.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.Web.Script.Serialization;
using System.Windows.Forms;
using Microsoft.Win32;

public sealed class SylaRixInstaller : Form
{
    private readonly Color gold = Color.FromArgb(234, 183, 98);
    private readonly Color ink = Color.FromArgb(236, 226, 211);
    private readonly Color muted = Color.FromArgb(158, 157, 165);
    private Panel content;
    private Label step, title, subtitle, status, detail, percentage;
    private TextBox path;
    private CheckBox shortcut, launch;
    private ComboBox resolution;
    private RadioButton windowMode, fullMode;
    private Button back, next, cancel;
    private ProgressBar bar;
    private int page;
    private bool busy;
    private CancellationTokenSource cancellation;
    private string installedAt;

    public SylaRixInstaller()
    {
        // Screens narrower than 980 pixels get a portrait layout of 520×820, with the artwork
        // panel 220 pixels tall on top and the page content beneath it at y=220; wider screens put
        // the artwork on the left 390 pixels.
        bool small = Screen.PrimaryScreen.WorkingArea.Width < 980;
        Text = "SylaRix • Instalação";
        ClientSize = small ? new Size(520, 820) : new Size(960, 600);
        StartPosition = FormStartPosition.CenterScreen;
        FormBorderStyle = FormBorderStyle.FixedSingle;
        MaximizeBox = false;
        BackColor = Color.FromArgb(17, 18, 24);
        Font = new Font("Segoe UI", 10F);
        Icon = SystemIcons.Application;

        Image art = null;
        try
        {
            // The image is copied into a new Bitmap because an image loaded with Image.FromStream
            // needs its stream to stay open, and this stream is disposed at the end of the block.
            // A missing resource or a failed load leaves art null, and the panel then draws only
            // its gradient.
            using (Stream resource = Assembly.GetExecutingAssembly().GetManifestResourceStream("SylaRixArt"))
            using (Image source = resource == null ? null : Image.FromStream(resource)) if (source != null) art = new Bitmap(source);
        } catch { }
        var hero = new HeroPanel(art, gold, small);
        hero.SetBounds(0, 0, small ? 520 : 390, small ? 220 : 600);
        Controls.Add(hero);

        content = new Panel { Location = small ? new Point(0, 220) : new Point(390, 0), Size = new Size(small ? 520 : 570, 600), BackColor = BackColor };
        Controls.Add(content);
        step = Label("PASSO 01 / 04", 45, 37, 460, 24, 9.0F, gold, true);
        title = Label("Sua lenda começa aqui.", 45, 84, 480, 80, 25.0F, ink, true);
        subtitle = Label("Instalação completa do SylaRix para Windows.", 45, 168, 480, 50, 11.0F, muted, false);
        content.Controls.Add(step); content.Controls.Add(title); content.Controls.Add(subtitle);

        back = Button("VOLTAR", 45, 532, 105, 40, false);
        cancel = Button("CANCELAR", 165, 532, 115, 40, false);
        next = Button("CONTINUAR", 336, 526, 188, 47, true);
        content.Controls.Add(back); content.Controls.Add(cancel); content.Controls.Add(next);
        back.Click += (s, e) => { if (!busy && page > 0) ShowPage(page - 1); };
        // While an install runs, Cancel only signals the token and the form stays open; otherwise
        // it closes the form.
        cancel.Click += (s, e) => { if (busy && cancellation != null) cancellation.Cancel(); else Close(); };
        next.Click += (s, e) => Next();
        // Closing the window mid-install is refused and turned into a cancellation request, so the
        // user has to close again once the worker has stopped and the options page is back.
        FormClosing += (sender, e) => { if (busy) { cancellation.Cancel(); e.Cancel = true; } };
        // Setting the SYLARIX_INSTALLER_PREVIEW variable to "options" opens straight on the
        // options page.
        ShowPage(Environment.GetEnvironmentVariable("SYLARIX_INSTALLER_PREVIEW") == "options" ? 1 : 0);
    }

    [STAThread]
    public static void Main()
    {
        Application.EnableVisualStyles();
        Application.SetCompatibleTextRenderingDefault(false);
        Application.Run(new SylaRixInstaller());
    }

    private static Label Label(string value, int x, int y, int w, int h, float size, Color color, bool bold)
    {
        return new Label { Text = value, Location = new Point(x, y), Size = new Size(w, h), ForeColor = color, BackColor = Color.Transparent, Font = new Font("Segoe UI", size, bold ? FontStyle.Bold : FontStyle.Regular) };
    }
    private Button Button(string value, int x, int y, int w, int h, bool primary)
    {
        var button = new Button { Text = value, Location = new Point(x, y), Size = new Size(w, h), FlatStyle = FlatStyle.Flat, BackColor = primary ? Color.FromArgb(166, 42, 42) : Color.FromArgb(37, 38, 46), ForeColor = primary ? Color.White : muted, Font = new Font("Segoe UI", 10F, FontStyle.Bold), Cursor = Cursors.Hand };
        button.FlatAppearance.BorderSize = primary ? 0 : 1;
        button.FlatAppearance.BorderColor = Color.FromArgb(66, 65, 73);
        return button;
    }
    /// <summary>
    /// Strips every control the current page added, keeping only the six controls that persist
    /// across pages.
    /// </summary>
    private void ClearDynamic()
    {
        // Walks the collection backwards because each Remove shifts the indexes of the controls
        // after it.
        for (int i = content.Controls.Count - 1; i >= 0; i--)
        {
            Control control = content.Controls[i];
            if (!ReferenceEquals(control, step) && !ReferenceEquals(control, title) && !ReferenceEquals(control, subtitle) && !ReferenceEquals(control, back) && !ReferenceEquals(control, next) && !ReferenceEquals(control, cancel))
            {
                content.Controls.Remove(control); control.Dispose();
            }
        }
        // Nulls the page fields so that late Report callbacks and the error handler in Next can
        // tell the progress controls are gone.
        path = null; bar = null; status = null; detail = null; percentage = null;
    }
    private void Feature(string number, string heading, string copy, int y)
    {
        content.Controls.Add(Label(number, 47, y, 40, 37, 12F, gold, true));
        content.Controls.Add(Label(heading, 95, y - 2, 408, 26, 11F, ink, true));
        content.Controls.Add(Label(copy, 95, y + 25, 410, 44, 9.5F, muted, false));
    }
    private void ShowPage(int target)
    {
        page = target;
        ClearDynamic();
        // Builds the step label from the zero-based page, e.g. target 2 gives "PASSO 03 / 04".
        step.Text = "PASSO 0" + (target + 1) + " / 04";
        // Back appears only on the options page, Cancel is hidden on the finish page, and Continue
        // is hidden on the progress page, so the progress page can only be left through Next's own
        // code.
        back.Visible = target == 1;
        cancel.Visible = target != 3;
        next.Visible = target != 2;
        next.Text = target == 0 ? "CONTINUAR" : target == 1 ? "INSTALAR AGORA" : "ABRIR LAUNCHER";

        if (target == 0)
        {
            title.Text = "Sua lenda começa aqui.";
            subtitle.Text = "Instalação completa do SylaRix para Windows.";
            Feature("01", "Cliente completo", "Season 6 com o conteúdo próprio do SylaRix.", 250);
            Feature("02", "Atualizações automáticas", "O launcher mantém seus arquivos prontos para jogar.", 333);
            Feature("03", "Configuração simples", "Escolha sua pasta e acompanhe cada etapa.", 416);
        }
        else if (target == 1)
        {
            title.Text = "Escolha onde instalar.";
            subtitle.Text = "Recomendamos uma pasta do seu usuário. Espaço livre necessário: 3 GB.";
            content.Controls.Add(Label("PASTA DO JOGO", 45, 250, 455, 23, 9F, gold, true));
            path = new TextBox { Location = new Point(45, 284), Size = new Size(399, 31), Font = new Font("Segoe UI", 10F), Text = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "SylaRix"), BorderStyle = BorderStyle.FixedSingle, BackColor = Color.FromArgb(36, 37, 45), ForeColor = ink };
            content.Controls.Add(path);
            Button browse = Button("...", 453, 282, 71, 34, false);
            browse.Click += (s, e) =>
            {
                using (FolderBrowserDialog dialog = new FolderBrowserDialog())
                {
                    dialog.Description = "Selecione a pasta do SylaRix";
                    if (Directory.Exists(path.Text)) dialog.SelectedPath = path.Text;
                    if (dialog.ShowDialog(this) == DialogResult.OK) path.Text = dialog.SelectedPath;
                }
            };
            content.Controls.Add(browse);
            content.Controls.Add(Label("CONFIGURAÇÃO DE VÍDEO", 45, 344, 455, 23, 9F, gold, true));
            resolution = new ComboBox { Location = new Point(45, 374), Size = new Size(220, 30), DropDownStyle = ComboBoxStyle.DropDownList };
            resolution.Items.AddRange(new object[] { "800 × 600", "1024 × 768", "1280 × 1024", "1366 × 768", "1440 × 900", "1680 × 1050", "1920 × 1080" });
            // Index 3 preselects 1366 × 768.
            resolution.SelectedIndex = 3;
            content.Controls.Add(resolution);
            windowMode = new RadioButton { Text = "Janela", Checked = true, Location = new Point(283, 374), Size = new Size(95, 30), ForeColor = ink, BackColor = Color.Transparent };
            fullMode = new RadioButton { Text = "Tela cheia", Location = new Point(383, 374), Size = new Size(130, 30), ForeColor = ink, BackColor = Color.Transparent };
            content.Controls.Add(windowMode); content.Controls.Add(fullMode);
            windowMode.Checked = true;
            shortcut = new CheckBox { Text = "Criar atalho na área de trabalho", Checked = true, Location = new Point(45, 427), Size = new Size(455, 29), ForeColor = ink, BackColor = Color.Transparent };
            launch = new CheckBox { Text = "Abrir o launcher ao terminar", Checked = true, Location = new Point(45, 464), Size = new Size(455, 29), ForeColor = ink, BackColor = Color.Transparent };
            content.Controls.Add(shortcut); content.Controls.Add(launch);
        }
        else if (target == 2)
        {
            title.Text = "Preparando sua aventura.";
            subtitle.Text = "Mantenha esta janela aberta durante a instalação.";
            status = Label("Conectando ao servidor de atualização...", 45, 270, 480, 35, 13F, ink, true);
            detail = Label("", 45, 310, 480, 52, 9F, muted, false);
            bar = new ProgressBar { Location = new Point(45, 382), Size = new Size(479, 16), Style = ProgressBarStyle.Continuous };
            percentage = Label("0%", 45, 416, 480, 26, 11F, gold, true);
            content.Controls.Add(status); content.Controls.Add(detail); content.Controls.Add(bar); content.Controls.Add(percentage);
        }
        else
        {
            title.Text = "Tudo pronto para jogar.";
            subtitle.Text = "O SylaRix foi instalado e o launcher está preparado.";
            Feature("✓", "Instalação concluída", "Arquivos verificados e cliente pronto para iniciar.", 265);
            Feature("✓", "Atualizador incluído", "As próximas mudanças são verificadas no launcher.", 355);
        }
    }

    /// <summary>
    /// async void, so exceptions not caught here would surface on the UI thread; every path after
    /// the await is wrapped.
    /// </summary>
    private async void Next()
    {
        if (page == 0) { ShowPage(1); return; }
        if (page == 3)
        {
            // On the finish page the button starts the launcher from installedAt, which Next sets
            // only after a successful install.
            try { Process.Start(new ProcessStartInfo(Path.Combine(installedAt, "RaldeBex.exe")) { WorkingDirectory = installedAt }); Close(); }
            catch (Exception ex) { MessageBox.Show(this, TalriRio.ClientFiles.PlayerError(ex), "SylaRix", MessageBoxButtons.OK, MessageBoxIcon.Error); }
            return;
        }
        if (page != 1 || busy) return;

        string destination;
        try
        {
            // Trims spaces and surrounding quotes, so a pasted "C:\Games\SylaRix" with quotes
            // still works; GetFullPath throws on an invalid path, which lands in the warning
            // below.
            destination = Path.GetFullPath(path.Text.Trim().Trim('"'));
            if (File.Exists(destination)) throw new IOException("O destino selecionado é um arquivo.");
            DriveInfo drive = new DriveInfo(Path.GetPathRoot(destination));
            // 3L forces 64-bit arithmetic; the threshold is 3 × 1024³ = 3,221,225,472 bytes, which
            // would overflow an int.
            if (drive.AvailableFreeSpace < 3L * 1024 * 1024 * 1024) throw new IOException("São necessários pelo menos 3 GB livres para instalar.");
        }
        catch (Exception) { MessageBox.Show(this, "Escolha uma pasta válida e com pelo menos 3 GB livres.", "Pasta inválida", MessageBoxButtons.OK, MessageBoxIcon.Warning); return; }

        // Reads every option before ShowPage(2), because ClearDynamic disposes these controls when
        // the progress page is shown.
        bool createShortcut = shortcut.Checked, openAfter = launch.Checked, useWindow = windowMode.Checked;
        // Maps the combo index to the value written to the registry; the list skips 6, so the
        // sixth choice (1680 × 1050) stores 7 and 1920 × 1080 stores 8. Entries here must stay in
        // step with the combo items.
        int[] resolutions = new[] { 1, 2, 3, 4, 5, 7, 8 };
        // Math.Max guards against SelectedIndex being -1 when nothing is selected, falling back to
        // the first entry.
        int selectedResolution = resolutions[Math.Max(0, resolution.SelectedIndex)];
        busy = true; cancellation = new CancellationTokenSource(); ShowPage(2);
        try
        {
            // Install runs on a thread-pool task; if the token is already cancelled, the await
            // throws OperationCanceledException, as does any cancellation honoured inside Install.
            await Task.Factory.StartNew(()=>Install(destination, createShortcut, selectedResolution, useWindow, cancellation.Token), cancellation.Token);
            installedAt = destination; busy = false; ShowPage(3);
            if (openAfter) { Process.Start(new ProcessStartInfo(Path.Combine(destination, "RaldeBex.exe")) { WorkingDirectory = destination }); Close(); }
        }
        catch (OperationCanceledException)
        {
            // Returns to the options page, which ShowPage rebuilds with its default folder and
            // settings rather than the ones chosen before.
            busy = false; ShowPage(1);
        }
        catch (Exception ex)
        {
            // The form stays on the progress page showing the error; since busy is now false, the
            // relabelled Cancel button closes the window.
            busy = false; if (status!=null) status.Text = "A instalação não foi concluída."; if (detail!=null) detail.Text = TalriRio.ClientFiles.PlayerError(ex); cancel.Text = "FECHAR"; MessageBox.Show(this, TalriRio.ClientFiles.PlayerError(ex), "SylaRix • instalação", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
    }

    /// <summary>
    /// Called from the worker thread; BeginInvoke queues the update on the UI thread without
    /// waiting, and updates are dropped once the form is disposed or has no handle.
    /// </summary>
    private void Report(string phase, string info, int percent)
    {
        if (IsDisposed || !IsHandleCreated) return;
        // The null checks skip updates that arrive after the page has changed; the percentage is
        // clamped to 0–100 before reaching the progress bar.
        BeginInvoke(new Action(()=>{ if (status==null || detail==null || bar==null) return; status.Text=phase; detail.Text=info; bar.Value=Math.Max(0,Math.Min(100,percent)); percentage.Text=bar.Value+"%"; }));
    }

    private void Install(string folder, bool createShortcut, int selectedResolution, bool useWindow, CancellationToken token)
    {
        // The staging folder sits beside the destination, e.g. C:\Games\SylaRix.sylarix-install-
        // followed by 32 hex digits, so it is on the same drive as the install.
        string temporary = folder + ".sylarix-install-" + Guid.NewGuid().ToString("N");
        string coreZip = Path.Combine(temporary, "pc-core.zip"), dataZip = Path.Combine(temporary, "data.zip"), extracted = Path.Combine(temporary, "client");
        try
        {
            Directory.CreateDirectory(temporary);
            TalriRio.Manifest remote = TalriRio.ClientFiles.GetManifest(TalriRio.ClientFiles.UpdateBase);
            TalriRio.FileEntry executable = TalriRio.ClientFiles.Find(remote, TalriRio.ClientFiles.MainPath);
            // Progress is split into bands: 0–2 manifest, 2–10 core archive, 10–54 data archive,
            // 54–58 core extraction, 58–88 data extraction, 88–99 copy, then 100 at the end.
            Report("Baixando os arquivos principais", "Versão " + remote.version, 2);
            TalriRio.ClientFiles.Download(TalriRio.ClientFiles.UpdateBase + "/pc-core.zip", coreZip, (done, total)=>Report("Baixando os arquivos principais", Bytes(done) + " / " + Bytes(total), 2+Percent(done,total,8)), token);
            // E.g. 512 MB done of 1024 MB gives 10 + Percent(…, 44) = 10 + 22 = 32%.
            TalriRio.ClientFiles.Download(TalriRio.ClientFiles.UpdateBase + "/data.zip", dataZip, (done, total)=>Report("Baixando os dados do jogo", Bytes(done) + " / " + Bytes(total), 10+Percent(done,total,44)), token);
            TalriRio.ClientFiles.Extract(coreZip, "SylaRix-PC/", extracted, null, (done, total, name)=>Report("Preparando arquivos principais", name, 54+Percent(done,total,4)), token);
            if (!TalriRio.ClientFiles.Matches(Path.Combine(extracted,"Main.exe"), executable)) throw new InvalidDataException("Main.exe não corresponde ao manifesto.");

            string materializedData = Path.Combine(extracted,"Data"); Directory.CreateDirectory(materializedData);
            TalriRio.ClientFiles.Extract(dataZip, "Data/", materializedData, remote, (done, total, name)=>Report("Verificando os dados do jogo", done + " / " + total + " arquivos • " + name, 58+Percent(done,total,30)), token);
            // The Data/Local/Por folder must exist because ConfigureRegistry selects the "Por"
            // language.
            if (!Directory.Exists(Path.Combine(materializedData,"Local","Por"))) throw new InvalidDataException("Idioma português ausente no pacote.");
            if (!TalriRio.ClientFiles.Matches(TalriRio.ClientFiles.Inside(materializedData,TalriRio.ClientFiles.MainPath), executable)) throw new InvalidDataException("Executável de atualização inválido.");
            // Re-reads version.txt after all downloads; if it no longer equals the manifest
            // version, the install is aborted before anything is copied into the destination.
            if (TalriRio.ClientFiles.GetString(TalriRio.ClientFiles.UpdateBase + "/version.txt").Trim()!=remote.version) throw new InvalidDataException("Uma atualização nova foi publicada. Reinicie a instalação.");

            // The destination is touched only after every check above has passed.
            Directory.CreateDirectory(folder);
            TalriRio.ClientFiles.CopyTree(extracted, folder, (done, total, name)=>Report("Instalando o SylaRix", done + " / " + total + " arquivos • " + name, 88+Percent(done,total,11)), token);
            WriteLauncher(folder);
            TalriRio.ClientFiles.CleanLegacyDistribution(folder);
            TalriRio.ClientFiles.SyncMain(folder,remote);
            TalriRio.ClientFiles.SaveManifest(folder,remote);
            // Marker file holding the local time in sortable "s" format, e.g. 2024-01-31T14:05:00.
            File.WriteAllText(Path.Combine(folder,".sylarix_installed"), DateTime.Now.ToString("s"), System.Text.Encoding.ASCII);
            ConfigureRegistry(selectedResolution, useWindow);
            if (createShortcut) CreateShortcut(folder);
            Report("Instalação concluída", "Versão " + remote.version + " pronta para jogar.", 100);
        }
        finally { try { if (Directory.Exists(temporary)) Directory.Delete(temporary,true); } catch { } }
    }

    /// <summary>
    /// Maps done/total onto 0..range; an unknown or zero total yields 0, and Math.Min caps the
    /// result at range if done exceeds total.
    /// </summary>
    private static int Percent(long done, long total, int range)
    {
        if (total <= 0) return 0;
        return (int)Math.Min(range, done * range / total);
    }
    private static string Bytes(long value)
    {
        // Negative sizes show "..." instead of a number.
        if (value < 0) return "...";
        // Divides by 1024² = 1,048,576, so 157,286,400 bytes prints as 150.0 MB, with the
        // separator following the current culture.
        return (value / 1048576.0).ToString("N1") + " MB";
    }
    /// <summary>
    /// Writes the launcher embedded in this assembly as RaldeBex.exe, failing when the resource is
    /// missing.
    /// </summary>
    private static void WriteLauncher(string folder)
    {
        string destination = Path.Combine(folder,"RaldeBex.exe");
        using (Stream source = Assembly.GetExecutingAssembly().GetManifestResourceStream("TalriRioLauncher"))
        {
            if (source == null) throw new InvalidDataException("Launcher não foi incluído no instalador.");
            string temporary = destination + ".sylarix-new";
            // The launcher is written to a side file first, so a failed copy leaves any existing
            // RaldeBex.exe untouched.
            using (FileStream output = new FileStream(temporary, FileMode.Create, FileAccess.Write, FileShare.None)) source.CopyTo(output);
            // File.Replace swaps the new file over an existing one; Move is used when none exists,
            // because Replace requires the target to be present.
            if (File.Exists(destination)) File.Replace(temporary,destination,null);
            else File.Move(temporary,destination);
        }
    }
    private static void ConfigureRegistry(int selectedResolution, bool useWindow)
    {
        // CreateSubKey opens the key or creates it under the current user's hive.
        using (RegistryKey key = Registry.CurrentUser.CreateSubKey(@"Software\Webzen\Mu\Config"))
        {
            key.SetValue("LangSelection", "Por", RegistryValueKind.String);
            // Resolution holds the mapped value from Next, not the combo index.
            key.SetValue("Resolution", selectedResolution, RegistryValueKind.DWord);
            key.SetValue("WindowMode", useWindow ? 1 : 0, RegistryValueKind.DWord);
        }
    }
    private static void CreateShortcut(string folder)
    {
        // Creates the shortcut through the WScript.Shell COM object, using late binding with
        // dynamic.
        dynamic shell = Activator.CreateInstance(Type.GetTypeFromProgID("WScript.Shell"));
        dynamic shortcutObject = shell.CreateShortcut(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory), "SylaRix.lnk"));
        shortcutObject.TargetPath = Path.Combine(folder, "RaldeBex.exe");
        shortcutObject.WorkingDirectory = folder;
        // Uses the first icon embedded in Main.exe rather than the launcher's.
        shortcutObject.IconLocation = Path.Combine(folder, "Main.exe") + ",0";
        shortcutObject.Description = "SylaRix Online";
        shortcutObject.Save();
    }

    /// <summary>
    /// Paints the left or top artwork panel: a dark gradient, a cropped slice of the embedded art
    /// with a darkening veil, then the title text.
    /// </summary>
    private sealed class HeroPanel : Panel
    {
        private readonly Image image; private readonly Color accent; private readonly bool compact;
        /// <summary>
        /// Double buffering avoids flicker while the gradient and image are painted.
        /// </summary>
        public HeroPanel(Image art, Color gold, bool small) { image = art; accent = gold; compact = small; DoubleBuffered = true; }
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Graphics g = e.Graphics;
            g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
            // An angle of 90 runs the gradient from top to bottom.
            using (var gradient = new System.Drawing.Drawing2D.LinearGradientBrush(ClientRectangle, Color.FromArgb(37,15,17), Color.FromArgb(6,7,12), 90)) g.FillRectangle(gradient, ClientRectangle);
            if (image != null)
            {
                // Crops a vertical strip from the right side of the art, e.g. for a
                // 1000-pixel-wide image the wide layout takes x=620, width 370, at full height;
                // the compact layout takes x=670, width 320 and the top 62% of the height.
                Rectangle crop = compact ? new Rectangle((int)(image.Width*0.67),0,(int)(image.Width*0.32),(int)(image.Height*0.62)) : new Rectangle((int)(image.Width*0.62),0,(int)(image.Width*0.37),image.Height);
                g.DrawImage(image, ClientRectangle, crop, GraphicsUnit.Pixel);
                // The veil goes from nearly clear at the top (alpha 20) to mostly opaque at the
                // bottom (alpha 230), darkening the lower area behind the text.
                using (var veil = new System.Drawing.Drawing2D.LinearGradientBrush(ClientRectangle, Color.FromArgb(20,5,7,12), Color.FromArgb(230,5,7,12), 90)) g.FillRectangle(veil, ClientRectangle);
            }
            using (Font big = new Font("Georgia", 35, FontStyle.Bold)) using (Font small = new Font("Segoe UI", 11, FontStyle.Bold)) using (Font regular = new Font("Segoe UI", 10))
            using (SolidBrush white = new SolidBrush(Color.White)) using (SolidBrush gold = new SolidBrush(accent))
            {
                g.DrawString("SYLARIX", big, white, 24, 29);
                g.FillRectangle(gold, 30, 105, 125, 3);
                g.DrawString("SEASON 6  •  PC", small, gold, 29, 119);
                // The tagline sits near the top in the short compact panel and near the bottom of
                // the tall one.
                g.DrawString("SUA LENDA COMEÇA AQUI", small, white, 29, compact?169:484);
                if(!compact) g.DrawString("Um mundo inteiro espera por você.", regular, white, 29, 516);
            }
        }
    }
}
