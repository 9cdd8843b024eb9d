/*
 * Builds and runs the application's main window. The constructor first sets library-wide hooks:
 * the database driver, chosen from the detected engine, and the controller. It then opens a
 * database, either through a chooser dialog or the single configured one, connects `main` and
 * calls `Restart` to log in and build the toolbar from `main.Options`. Child windows are embedded
 * in `panelWorkspace`, and while one is shown its menu items are moved into `menuStrip`. All such
 * swaps run inside a counted Begin/End bracket that suspends layout and redraw. After Load, a
 * one-shot timer runs the license, reminder and update checks. On close, hosted windows are
 * disposed, backups are run, then settings and the database are closed.
 */
using Galnevex.Library.Data;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Data.Odbc;
using System.Drawing;
using System.IO;
using System.IO.Compression;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Galnevex.WinForms
{
    public class FormMain : FormWindow
    {
        /// <summary>
        /// Splash form shown during startup; `TimerTick` closes it if it is still visible.
        /// </summary>
        private FormWelcome formWelcome;
        private Library.Data.Main main;
        /// <summary>
        /// Menu strip of the hosted window whose items currently live in `menuStrip`; null when no
        /// hosted menu is attached.
        /// </summary>
        private MenuStrip hostedMenuStrip;
        /// <summary>
        /// Nesting depth of `BeginHostedWindowUpdate`/`EndHostedWindowUpdate`; only the transition
        /// 0→1 suspends and only the return to 0 resumes.
        /// </summary>
        private int redrawSuspendCount;
        /// <summary>
        /// Set by the constructor once placement has been applied before the first show, so
        /// `ShouldApplyWindowPlacementOnLoad` turns false and Load does not apply it a second time.
        /// </summary>
        private bool windowPlacementAppliedBeforeShow;
        /// <summary>
        /// Window shown during the current update bracket; the outermost `EndHostedWindowUpdate`
        /// takes it and adjusts it once layout has resumed.
        /// </summary>
        private FormWindow pendingHostedWindowAdjustment;
        /// <summary>
        /// Items moved from `hostedMenuStrip` into `menuStrip`, in their original order, so
        /// `DetachHostedMenu` can move them back.
        /// </summary>
        private readonly List<ToolStripItem> hostedMenuItems = new List<ToolStripItem>();
        /// <summary>
        /// Win32 message that turns painting of a window on (wParam 1) or off (wParam 0).
        /// </summary>
        private const int WM_SETREDRAW = 11;
        [DllImport("user32.dll")] private static extern IntPtr SendMessage(IntPtr HWnd, int msg, IntPtr wParam, IntPtr lParam);

        private System.ComponentModel.IContainer components;
        private ToolStrip toolStrip;
        public MenuStrip menuStrip;
        public MenuStrip menuStrip1;
        private Panel panel1;
        private Panel panel2;
        private Panel panel3;
        private Panel panel4;
        /// <summary>
        /// Container for hosted windows; the child at index 0 is treated as the active one.
        /// </summary>
        private Panel panelWorkspace;
        /// <summary>
        /// Started in Load; its handler stops it first, so the startup checks run once per start.
        /// </summary>
        private Timer timerLicense;
        /// <summary>
        /// Polls every 5000 ms for a finished update download.
        /// </summary>
        private Timer timerUpdated;

        /// <summary>
        /// Order matters: the database driver must be set before databases are listed and opened,
        /// `main.Connect` needs an open database, and `Restart` at the end needs the toolbar built
        /// by `InitializeComponent`.
        /// </summary>
        public FormMain(Library.Data.Main main)
        {
            Utils.IsWinForms = true;
            Schemas.SetDPI(this);
            PrintImageDriver.Instance = new PrintImageDriverImage();
            Reports.NewReport = () => new Report();
            License.Initialize();

            // When this returns true the process exits with code 0 right after the message, so no
            // main window is built.
            if (Galnevex.Library.Data.License.RegisterPortable())
            {
                FormMessageBox.Information("Licencja portable zarejestrowana.");
                Environment.Exit(0);
            }

            // Records the Windows product name in `License.VersionOS`; it is left unset when the
            // registry key is absent.
            RegistryKey regNT = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Microsoft\\Windows NT\\CurrentVersion");
            if (regNT != null) License.VersionOS = regNT.GetValue("ProductName").ToString();

            // Shown non-modally so it stays up during the slow database and login steps below.
            this.formWelcome = new FormWelcome();
            this.formWelcome.Show();

            // Picks the driver: MySQL or SQLite when detected, otherwise OLE DB when `IsAce`
            // reports it available, else ODBC.
            DataBaseManager.DetectDataBaseEngine();
            if (DataBaseManager.DataBaseEngine == DataBaseEngine.MySQL) DataBase.DataBaseDriver = new DataBaseMySQL();
            else if (DataBaseManager.DataBaseEngine == DataBaseEngine.SQLite) DataBase.DataBaseDriver = new DataBaseSQLite();
            else if (DataBaseOleDb.IsAce()) DataBase.DataBaseDriver = new DataBaseOleDb(); else DataBase.DataBaseDriver = new DataBaseOdbc();

            Controller.IController = new WinFormsController();

            DataBaseManager.CreateDataBasesList();

            FormController.FormMain = this;
            this.main = main;

            //db manager
            if (DataBaseManager.Count != 1 && License.IsMultiDataBase)
            {
                FormDataBase formDataBase= new FormDataBase(true) { ShowInTaskbar = true };
                formDataBase.ShowDialog();
                if (!formDataBase.Chosen)
                    Environment.Exit(1);
                // Lets pending messages run so the closed dialog is repainted away before the long
                // startup continues.
                Application.DoEvents();
            }
            else if (DataBaseManager.Count == 1 || !License.IsMultiDataBase)
            {
                // Only path for a single database or a non-multi license; a failed open shows an
                // error and exits with code 1.
                try
                {
                    DataBase.Open(DataBaseManager.SingleDataBaseName);
                }
                catch
                {
                    Controller.Error("Nie można nawiązać połączenia z bazą danych.");
                    Environment.Exit(1);
                }
            }

            main.Connect();

            // The stored setting is a percentage, e.g. 125 gives a `Ratio` of 1.25, which scales
            // the toolbar and menu fonts below.
            Schemas.Ratio = Settings.ReadFloat("Theme", "Scale", 0) / 100;
            this.InitializeComponent();
            this.StartPosition = FormStartPosition.Manual;
            ApplyWindowPlacementFromSettings();
            windowPlacementAppliedBeforeShow = true;
            this.Text = Library.Data.Main.Subtitle;

            // Overflow is off because `FormMainSizeChanged` splits the toolbar width across all
            // buttons, so every button must stay on the strip.
            this.toolStrip.CanOverflow = false;
            this.toolStrip.ImageScalingSize = new Size(Schemas.Scale(32), Schemas.Scale(32));
            this.toolStrip.Font = new Font(this.toolStrip.Font.FontFamily, this.toolStrip.Font.Size * Schemas.Ratio);
            this.MainMenuStrip.Font = new Font(this.MainMenuStrip.Font.FontFamily, this.MainMenuStrip.Font.Size * Schemas.Ratio);

            // Restore callbacks used by the backup browsers report success only when the import
            // status is `Imported`.
            BrowserLocalBackups.RestoreDelegate = (string fileName) =>
            {
                Import import = new Import();
                return (import.ImportFromFile(fileName) == ImportStatus.Imported);
            };

            BrowserRemoteBackups.RestoreDelegate = (string fileName) =>
            {
                Import import = new Import();
                return (import.ImportFromRemote(fileName) == ImportStatus.Imported);
            };

            // `defaultOpen` true opens the default option's window; `connect` false skips
            // reconnecting, since `main.Connect` already ran above.
            this.Restart(true, false);
        }

        protected override bool ShouldApplyWindowPlacementOnLoad
        {
            get { return !this.windowPlacementAppliedBeforeShow; }
        }

        /// <summary>
        /// Rebuilds the toolbar from `main.Options`. Each button's `Tag` is its position index,
        /// which `OnClickOption` uses to place popups. When `defaultOpen` is set, the option
        /// matched by reference to `main.DefaultOption` is opened inside this form as it is
        /// reached.
        /// </summary>
        public void RefreshButtons(bool defaultOpen)
        {
            // Guards calls made before `InitializeComponent` has created the toolbar.
            if (this.toolStrip == null) return;

            this.SuspendLayout();
            this.toolStrip.Items.Clear();

            int menuIndex = 0;

            foreach (Option option in main.Options)
            {
                if (option.IsOptions)
                {
                    // Sub-options are scanned first so that a default sub-option opens even though
                    // it gets no toolbar button of its own.
                    foreach (Option subOption in option.Options)
                    {
                        if (object.ReferenceEquals(main.DefaultOption, subOption) && defaultOpen) FormController.ShowInternal(subOption.Type, this);
                    }

                    ToolStripDropDownButton button = AddToolStripDropDownButton(option.Caption, option.ImageFileName, null);
                    // The index counts every top-level button in order, group buttons included, so
                    // it matches the button's position on the strip.
                    button.Tag = menuIndex++;
                    foreach (Option subOption in option.Options)
                    {
                        if (!subOption.IsSeparator)
                        {
                            // Sub-items fire `OnClickSubOption`, which finds the option again by
                            // caption.
                            ToolStripItem item = button.DropDownItems.Add(subOption.Caption, Schemas.Image(subOption.ImageFileName, 16, 16, true), this.OnClickSubOption);
                            item.ImageScaling = ToolStripItemImageScaling.None;
                        }
                        else button.DropDownItems.Add(new ToolStripSeparator());
                    }
                }
                else
                    AddToolStripButton(option.Caption, option.ImageFileName, this.OnClickOption).Tag = menuIndex++;

                if (object.ReferenceEquals(main.DefaultOption, option) && defaultOpen) FormController.ShowInternal(option.Type, this);
            }

            // The company-switch button is last and also takes an index so positions stay
            // consecutive.
            if (Galnevex.Library.Data.License.IsMultiDataBase)
            AddToolStripButton("Przełącz firmę", "database.png", this.OnClickDataBase).Tag = menuIndex++;

            // Lays out the even button widths for the new set of items.
            this.FormMainSizeChanged(null, null);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        /// <summary>
        /// Finds the clicked option by comparing its caption with the button text; the first match
        /// wins. A group option opens a popup built on the fly. Single and Unique actions open in a
        /// separate window, and other actions are hosted inside this form.
        /// </summary>
        private void OnClickOption(object sender, EventArgs e)
        {
            foreach (Option option in main.Options)
            {
                if (sender is ToolStripButton && option.Caption == ((ToolStripButton)sender).Text)
                {
                    if (option.IsOptions)
                    {
                        ToolStripDropDownMenu menu = new ToolStripDropDownMenu();
                        foreach (Option subOption in option.Options)
                        {
                            ToolStripItem item;
                            if (!subOption.IsSeparator) item = new ToolStripMenuItem(subOption.Caption, Schemas.Image(subOption.ImageFileName, 16, 16, true), this.OnClickSubOption) { ImageScaling = ToolStripItemImageScaling.None, AllowDrop = false };
                            else item = new ToolStripSeparator();
                            menu.Items.Add(item);
                        }
                        // The popup x offset assumes equal button widths, as `FormMainSizeChanged`
                        // sets them, e.g. `Tag` 2 with width 250 puts it at x = 500, just below
                        // the toolbar.
                        int tag = (int)((ToolStripButton)sender).Tag;
                        int width = ((ToolStripButton)sender).Width;
                        menu.Show(toolStrip, tag * width, toolStrip.Height);
                    }
                    else
                    {
                        if (option.OptionAction == OptionActions.Single || option.OptionAction == OptionActions.Unique) FormController.ShowExternal(option.Type);
                        else FormController.ShowInternal(option.Type, this);
                    }

                    break;
                }
            }
        }

        /// <summary>
        /// Matches by caption over every group and does not stop at the first hit, so each
        /// sub-option sharing the clicked caption is opened.
        /// </summary>
        private void OnClickSubOption(object sender, EventArgs e)
        {
            foreach (Option option in main.Options)
            {
                if (option.IsOptions)
                {
                    foreach (Option subOption in option.Options)
                    {
                        if (subOption.Caption == ((ToolStripMenuItem)sender).Text)
                        {
                            if (subOption.OptionAction == OptionActions.Single || subOption.OptionAction == OptionActions.Unique) FormController.ShowExternal(subOption.Type);
                            else FormController.ShowInternal(subOption.Type, this);
                        }
                    }
                }
            }
        }

        private void OnClickDataBase(object sender, EventArgs e)
        {
            // The company chooser opens only when `CheckLocked` returns false; `false` here marks
            // it as a switch, unlike the startup call with `true`.
            if (!Library.Data.Main.CheckLocked())
            {
                using (FormDataBase formDataBase = new FormDataBase(false))
                    formDataBase.ShowDialog();
            }
        }

        /// <summary>
        /// The cast relies on `ToolStrip.Items.Add(text, image, handler)` creating a
        /// `ToolStripButton`. `AutoSize` is off so the fixed scaled height and the width set by
        /// `FormMainSizeChanged` hold.
        /// </summary>
        public ToolStripButton AddToolStripButton(string text, string imageFileName, EventHandler onClick)
        {
            ToolStripButton item = (ToolStripButton)this.toolStrip.Items.Add(text, Schemas.Image(imageFileName, 32, 32, true), onClick);
            item.TextImageRelation = TextImageRelation.ImageAboveText;
            item.AutoSize = false;
            item.Height = Schemas.Scale(55);
            return item;
        }

        public ToolStripDropDownButton AddToolStripDropDownButton(string text, string imageFileName, EventHandler onClick)
        {
            ToolStripDropDownButton item = new ToolStripDropDownButton(text, Schemas.Image(imageFileName, 32, 32, true), onClick)
            {
                TextImageRelation = TextImageRelation.ImageAboveText,
                AutoSize = false,
                Height = Schemas.Scale(55)
            };
            this.toolStrip.Items.Add(item);
            return item;
        }

        /// <summary>
        /// Uses a 16×16 image and attaches no click handler, unlike the other two builders.
        /// </summary>
        public ToolStripSplitButton AddToolStripSplitButton(string text, string imageFileName)
        {
            ToolStripSplitButton item = new ToolStripSplitButton(text, Schemas.Image(imageFileName, 16, 16, true));
            this.toolStrip.Items.Add(item);
            item.TextImageRelation = TextImageRelation.ImageAboveText;
            item.AutoSize = false;
            item.Height = Schemas.Scale(55);
            return item;
        }

        /// <summary>
        /// Splits the toolbar width evenly with integer division, minus one pixel per item, e.g.
        /// width 1512 with 6 items gives 1512 / 6 − 1 = 251. The early return avoids dividing by
        /// zero on an empty toolbar.
        /// </summary>
        private void FormMainSizeChanged(object sender, EventArgs e)
        {
            if (this.toolStrip.Items.Count == 0) return;
            foreach (ToolStripItem item in this.toolStrip.Items)
            {
                item.Width = this.toolStrip.Width / this.toolStrip.Items.Count - 1;
            }
            this.toolStrip.PerformLayout();
        }

        /// <summary>
        /// Defers the license checks until the form has loaded, so their dialogs appear over the
        /// main window.
        /// </summary>
        private void FormMainLoad(object sender, EventArgs e)
        {
            if (timerLicense != null) timerLicense.Start();
        }

        public void FormMainActivated(object sender, EventArgs e)
        {
            FormMainSizeChanged(null, null);
        }

        /// <summary>
        /// Stops the timer so the checks run once. Order: a locked license gets the trial dialog
        /// and the form closes if it stays locked. Otherwise an illegal license gets one refresh
        /// and then exits, and piracy exits. After that come reminders, start editors and the
        /// update offer.
        /// </summary>
        private void TimerTick(object sender, EventArgs e)
        {
            this.timerLicense.Stop();
            if (this.formWelcome != null && this.formWelcome.Visible) this.formWelcome.Close();

            if (License.IsLocked)
            {
                FormTrial formTrial = new FormTrial();
                formTrial.ShowDialog();
                // Closing here raises `FormClosed`, so the shutdown backups still run; the return
                // skips the remaining checks.
                if (License.IsLocked)
                {
                    this.Close();
                    return;
                }
            }

            if (License.IsIllegal)
            {
                FormIllegal.Show(License.Code, true);
                // The license is refreshed after the dialog; the process exits with code 1 only if
                // it is still illegal.
                License.Update();
                if (License.IsIllegal)
                {
                    Galnevex.Library.Data.Links.GoToBuyUpdates();
                    Environment.Exit(1);
                }
            }
            else if (Galnevex.Library.Data.License.IsPiracy)
            {
                FormMessageBox.Error("Twój klucz aktywacyjny został użyty na większej liczbie komputerów niż wynika to z zakupionej licencji. Najprawdopodobniej padłeś ofiarą piractwa. Po kliknięciu \"Ok\" otworzy się strona internetowa producenta programu z częściowo wypełnionym formularzem kontaktowym. Wypełnij i wyślij formularz opisując zaistniałą sytuację.");
                Galnevex.Library.Data.Links.GoToPiracy();
                Environment.Exit(1);
            }

            Reminder reminder = new Reminder();
            // Shows one modal reminder per item until `Next` returns false.
            while (reminder.Next())
            {
                FormReminder formReminder = new FormReminder(reminder);
                formReminder.ShowDialog();
            }

            // Each start editor is inserted in turn; a successful insert (result other than -1)
            // reopens the active hosted browser so it shows the new record.
            foreach (Editor editor in this.main.StartEditors())
                using (FormEditor formEditor = new FormEditor() { Editor = editor })
                    if (formEditor.Insert() != -1 && this.ActiveHostedWindow is FormBrowser)
                        (this.ActiveHostedWindow as FormBrowser).Browser.Open();

            // Runs only when the installed version is not current and `Internet.Check` succeeds. A
            // licensed-update or trial copy gets a backup export followed by a background
            // download, and only non-trial copies start the poll timer. Other licenses are only
            // offered the purchase page.
            if (!License.IsUpgraded && Internet.Check)
            {
                if (License.IsUpdate || License.IsTrial)
                {
                    if (!License.IsTrial) timerUpdated.Start();
                    Export export = new Export();
                    string fileNameBackup = export.GetAutoFileName();
                    export.ExportToFile(fileNameBackup);
                    UpdateManager.Download();
                }
                else
                {
                    if (FormMessageBox.QuestionYesNo("Dostępna jest nowa wersja programu. Czy chcesz pobrać uaktualnienie?"))
                        if (FormMessageBox.QuestionYesNo("Okres bezpłatnych aktualizacji i wsparcia dobiegł końca. Ze względu na zmiany przepisów prawa zalecane jest wykonanie aktualizacji w celu zachowania zgodności programu i generowanych dokumentów z aktualnie obowiązującymi przepisami. Czy chcesz zamówić teraz aktualizacje?"))
                            Links.GoToBuyUpdates();
                }
            }
        }

        /// <summary>
        /// Shutdown order: hosted windows are closed first so they save their state, then come the
        /// logout record, purchase prompts and backups. Settings and the database close after all
        /// exports, since the exports use them. A downloaded update is installed last.
        /// </summary>
        private void FormMainFormClosed(object sender, FormClosedEventArgs e)
        {
            this.CloseHostedWindows();
            OperationRegister.PutRegister("Wylogowanie", "", "", 0, "");

            Export export = new Export();

            if (License.IsTrial)
            {
                if (Internet.Check)
                    Links.GoToBuyLicense();
                else
                    FormMessageBox.Information("Zamówienia pełnej wersji aplikacji można dokonać na stronie www.sklep-programu.example lub telefonicznie pod numerem (00) 000-00-00.");
            }
            else if (!License.IsUpdate || DateTime.Now > License.EndOfUpdates.AddMonths(-1))
            {
                if (Internet.Check)
                    Links.GoToBuyUpdates();
                else
                    FormMessageBox.Information("Zamówienia aktualizacji można dokonać na stronie www.sklep-programu.example lub telefonicznie pod numerem (00) 000-00-00.");
            }

            // A local export is always attempted first. Its failure is reported only for
            // registered copies. On success, archive-licensed registered copies also upload the
            // same file. The action is confirmed only if the last export step succeeded, so a
            // failed upload leaves it due at the next close.
            if (BackupFrequency.CheckTimeAction("BackupOnClose"))
            {
                ExportStatus exportStatus;
                string fileNameBackup = export.GetAutoFileName();
                exportStatus = export.ExportToFile(fileNameBackup);
                if (exportStatus != ExportStatus.Exported)
                {
                    if (License.IsRegister) FormMessageBox.Error("Wystąpił błąd podczas archiwizacji danych. Kopia danych nie została sporządzona. Sprawdź poprawność konfiguracji archiwizacji w Konfiguracji w zakładce Archiwizacja. W szczególności czy istnieje wskazany folder do zapisu danych i czy posiadasz do niego prawa zapisu plików.");
                }
                else
                {
                    if (License.IsArchive && License.IsRegister)
                    {
                        exportStatus = export.ExportToRemote(fileNameBackup);
                        if (exportStatus != ExportStatus.Exported) FormMessageBox.Error("Wystąpił błąd podczas zapisu danych do e-archiwum. Dane nie zostały zarchiwizowane.");
                    }
                }

                if (exportStatus == ExportStatus.Exported) BackupFrequency.ConfirmAction("BackupOnClose");
            }

            // Answering No or cancelling the folder dialog still confirms the action, which defers
            // the prompt to its next due time. A chosen folder is remembered even when the export
            // fails.
            if (BackupFrequency.CheckTimeAction("Copy") && License.IsRegister)
            {
                if (FormMessageBox.QuestionYesNo("W celach bezpieczeństwa zalecane jest wykonanie eksportu danych na zewnętrzny nośnik. Czy chcesz teraz wykonać eksport danych?"))
                {
                    FolderBrowserDialog folder = new FolderBrowserDialog();
                    folder.SelectedPath = Settings.ReadString("Program", "BackupDirectory2", "");
                    if (folder.ShowDialog() == DialogResult.OK)
                    {
                        // Keeps only the file name of the automatic backup path and places it in
                        // the chosen folder.
                        string fileName = Path.Combine(folder.SelectedPath, Path.GetFileName(export.GetAutoFileName()));

                        if (export.ExportToFile(fileName) == ExportStatus.Exported)
                        {
                            BackupFrequency.ConfirmAction("Copy");
                            FormMessageBox.Information("Baza danych została wyeksportowana.");
                        }
                        Settings.WriteString("Program", "BackupDirectory2", folder.SelectedPath);
                    }
                    else BackupFrequency.ConfirmAction("Copy");
                }
                else BackupFrequency.ConfirmAction("Copy");
            }

            Settings.Close();
            DataBase.Close();

            // Installs after the database is closed; here `Install` gets `false`, while the
            // in-session restart paths pass `true`.
            if (UpdateManager.IsDownloaded)
            {
                if (!License.IsTrial)
                    Links.GoToWhatsNew();
                UpdateManager.Install(false);
            }
        }

        /// <summary>
        /// Reconnects only when `connect` is true. A login is required and the process exits with
        /// code 1 if it is still missing after the dialog. A configured startup editor is opened
        /// with `Update(0)`, and a rolled-back edit only produces a reminder. The toolbar is
        /// rebuilt last.
        /// </summary>
        public void Restart(bool defaultOpen, bool connect)
        {
            if (connect) Main.Connect();

            if (!UserContext.IsLogged)
            {
                FormLogin formLogin = new FormLogin();
                formLogin.ShowDialog();
                if (!UserContext.IsLogged)
                {
                    Environment.Exit(1);
                }
            }

            if (main.Configuration != null)
            {
                FormEditor formEditor = FormController.CreateWindow(main.Configuration) as FormEditor;
                formEditor.Update(0);
                if (formEditor.Editor.EditorMode == EditorMode.Rollbacked) FormMessageBox.Warning("Dane początkowe można uzupełnić później klikając \"Konfiguracja\".");
            }

            RefreshButtons(defaultOpen);
        }

        public void OpenDefaultWindow()
        {
            // Clears the form controller's state before showing the default option inside this
            // form.
            FormController.Reset();
            FormController.ShowInternal(main.DefaultOption.Type, this);
        }

        /// <summary>
        /// The bracket keeps layout and redraw suspended while the window is added; `finally`
        /// restores painting even if showing throws.
        /// </summary>
        internal void ShowHostedWindow(FormWindow formWindow)
        {
            if (formWindow == null) throw new ArgumentNullException("formWindow");

            this.BeginHostedWindowUpdate();
            try
            {
                this.ShowHostedWindowCore(formWindow);
            }
            finally
            {
                this.EndHostedWindowUpdate();
            }
        }

        /// <summary>
        /// The new window is shown before the old one closes, so the workspace is never empty.
        /// Attaching the new menu already returns the old window's items, so `CloseHostedWindow`
        /// finds no hosted menu of its own to detach. A null `currentWindow` is ignored.
        /// </summary>
        internal void ReplaceHostedWindow(FormWindow currentWindow, FormWindow newWindow)
        {
            if (newWindow == null) throw new ArgumentNullException("newWindow");

            this.BeginHostedWindowUpdate();
            try
            {
                this.ShowHostedWindowCore(newWindow);
                this.CloseHostedWindow(currentWindow);
            }
            finally
            {
                this.EndHostedWindowUpdate();
            }
        }

        /// <summary>
        /// Turns the form into a borderless child control that fills the workspace. `Show` precedes
        /// `AttachHostedMenu`, and `BringToFront` puts the window at index 0, which
        /// `ActiveHostedWindow` reads. Final sizing is left to the end of the bracket.
        /// </summary>
        private void ShowHostedWindowCore(FormWindow formWindow)
        {
            formWindow.SetHostMode(FormWindowHostMode.Internal);
            formWindow.TopLevel = false;
            formWindow.FormBorderStyle = FormBorderStyle.None;
            formWindow.ControlBox = false;
            formWindow.ShowInTaskbar = false;
            formWindow.Dock = DockStyle.Fill;
            this.panelWorkspace.Controls.Add(formWindow);
            formWindow.Show();
            this.AttachHostedMenu(formWindow);
            formWindow.BringToFront();
            this.pendingHostedWindowAdjustment = formWindow;
        }

        /// <summary>
        /// Accepts null. The menu is detached only when this window owns the attached menu, and the
        /// window is removed only if it sits in the workspace. State is saved and the form disposed
        /// unless it was already disposed.
        /// </summary>
        internal void CloseHostedWindow(FormWindow formWindow)
        {
            if (formWindow == null) return;

            if (this.HasHostedMenu(formWindow))
            {
                this.DetachHostedMenu();
            }

            if (formWindow.Parent == this.panelWorkspace)
            {
                this.panelWorkspace.Controls.Remove(formWindow);
            }

            if (!formWindow.IsDisposed)
            {
                formWindow.SaveWindowState();
                formWindow.Dispose();
            }
        }

        internal void CloseHostedWindows()
        {
            // Works on a copy because `CloseHostedWindow` removes controls from the collection
            // being walked.
            Control[] controls = new Control[this.panelWorkspace.Controls.Count];
            this.panelWorkspace.Controls.CopyTo(controls, 0);
            foreach (Control control in controls)
            {
                FormWindow formWindow = control as FormWindow;
                if (formWindow != null) this.CloseHostedWindow(formWindow);
            }
        }

        /// <summary>
        /// Returns any previous window's items before taking the new ones. A window without a menu
        /// leaves the main menu visible but disabled. Items are moved from index 0 until the strip
        /// is empty, which keeps their order, and the hidden source strip stays with the child.
        /// </summary>
        private void AttachHostedMenu(FormWindow formWindow)
        {
            this.DetachHostedMenu();
            this.hostedMenuStrip = this.GetWindowMenuStrip(formWindow);
            if (this.hostedMenuStrip == null)
            {
                this.menuStrip.Enabled = false;
                this.menuStrip.Visible = true;
                return;
            }

            this.hostedMenuStrip.Enabled = false;
            this.hostedMenuStrip.Visible = false;
            while (this.hostedMenuStrip.Items.Count > 0)
            {
                ToolStripItem item = this.hostedMenuStrip.Items[0];
                this.hostedMenuStrip.Items.Remove(item);
                this.menuStrip.Items.Add(item);
                this.hostedMenuItems.Add(item);
            }

            // Enabled only if at least one item was moved.
            this.menuStrip.Enabled = this.hostedMenuItems.Count > 0;
            this.menuStrip.Visible = true;
            this.MainMenuStrip = this.menuStrip;
        }

        /// <summary>
        /// Moves back only items still owned by `menuStrip`, iterating a snapshot because the loop
        /// changes the collections. The state is then reset even when nothing was attached.
        /// </summary>
        private void DetachHostedMenu()
        {
            if (this.hostedMenuStrip != null)
            {
                foreach (ToolStripItem item in this.hostedMenuItems.ToArray())
                {
                    if (object.Equals(item.Owner, this.menuStrip))
                    {
                        this.menuStrip.Items.Remove(item);
                        this.hostedMenuStrip.Items.Add(item);
                    }
                }

                this.hostedMenuStrip.Enabled = false;
                this.hostedMenuStrip.Visible = false;
            }

            this.hostedMenuItems.Clear();
            this.hostedMenuStrip = null;
            this.menuStrip.Enabled = false;
            this.menuStrip.Visible = true;
        }

        /// <summary>
        /// Prefers the form's `MainMenuStrip`, otherwise the first `MenuStrip` among its direct
        /// child controls; nested strips are not found.
        /// </summary>
        private MenuStrip GetWindowMenuStrip(FormWindow formWindow)
        {
            if (formWindow.MainMenuStrip != null) return formWindow.MainMenuStrip;

            foreach (Control control in formWindow.Controls)
            {
                MenuStrip menuStrip = control as MenuStrip;
                if (menuStrip != null) return menuStrip;
            }

            return null;
        }

        private bool HasHostedMenu(FormWindow formWindow)
        {
            return formWindow != null && !formWindow.IsDisposed && this.hostedMenuStrip != null && object.Equals(this.GetWindowMenuStrip(formWindow), this.hostedMenuStrip);
        }

        /// <summary>
        /// Nested calls only raise the counter, e.g. 0→1 suspends layout and painting, while 1→2
        /// returns at once.
        /// </summary>
        private void BeginHostedWindowUpdate()
        {
            if (this.redrawSuspendCount++ > 0) return;

            this.SuspendLayout();
            this.menuStrip.SuspendLayout();
            this.panelWorkspace.SuspendLayout();
            this.SetRedraw(this.menuStrip, false);
            this.SetRedraw(this.panelWorkspace, false);
        }

        /// <summary>
        /// Only the call that brings the counter back to 0 resumes. The pending window is taken and
        /// cleared before layout resumes. Painting is re-enabled in `finally`, followed by
        /// invalidating and updating, because suppressed regions would otherwise stay stale until
        /// the next paint.
        /// </summary>
        private void EndHostedWindowUpdate()
        {
            if (--this.redrawSuspendCount > 0) return;

            FormWindow formWindow = this.pendingHostedWindowAdjustment;
            this.pendingHostedWindowAdjustment = null;
            try
            {
                this.panelWorkspace.ResumeLayout(true);
                this.menuStrip.ResumeLayout(true);
                this.ResumeLayout(true);
                this.PerformLayout();
                this.AdjustHostedWindowAfterLayout(formWindow);
            }
            finally
            {
                this.SetRedraw(this.panelWorkspace, true);
                this.SetRedraw(this.menuStrip, true);
                this.panelWorkspace.Invalidate(true);
                this.menuStrip.Invalidate(true);
                this.panelWorkspace.Update();
                this.menuStrip.Update();
            }
        }

        /// <summary>
        /// Runs after the final layout, so grids are sized against the window's real dimensions; a
        /// window disposed in the meantime is skipped.
        /// </summary>
        private void AdjustHostedWindowAfterLayout(FormWindow formWindow)
        {
            if (formWindow == null || formWindow.IsDisposed) return;

            formWindow.IsReady = true;
            formWindow.PerformLayout();
            formWindow.AdjustDataGridViews();
            formWindow.ResizeDataGridViews();
        }

        private void SetRedraw(Control control, bool enabled)
        {
            // Without a handle there is no window to message, and the call is skipped.
            if (control == null || control.IsDisposed || !control.IsHandleCreated) return;
            FormMain.SendMessage(control.Handle, WM_SETREDRAW, enabled ? (IntPtr)1 : IntPtr.Zero, IntPtr.Zero);
        }

        public FormWindow ActiveHostedWindow
        {
            get
            {
                // Index 0 holds the window most recently brought to front.
                if (this.panelWorkspace.Controls.Count == 0) return null;
                return this.panelWorkspace.Controls[0] as FormWindow;
            }
        }

        public Library.Data.Main Main
        {
            get { return this.main; }
        }

        /// <summary>
        /// Prompts only once the download has finished and this form is active, so the question
        /// does not appear over other dialogs. The timer stops before the prompt, so declining is
        /// not asked again. In the last month of updates, choosing to buy returns without
        /// installing.
        /// </summary>
        private void timerUpdatedTick(object sender, EventArgs e)
        {
            if (UpdateManager.IsDownloaded && FormMain.ActiveForm == this)
            {
                timerUpdated.Stop();
                if (FormMessageBox.QuestionYesNo("Pobrano nową wersję programu. Aby zastosować zmiany potrzebne jest ponowne uruchomienie aplikacji. Czy chcesz teraz ponownie uruchomić program?"))
                {
                    if (!License.IsTrial && License.IsUpdate && License.EndOfUpdates <= DateTime.Now.AddMonths(1))
                    {
                        if (FormMessageBox.QuestionYesNo("To już ostatni miesiąc bezpłatnych aktualizacji i wsparcia. Wkrótce stracisz możliwość uaktualniania programu do nowych wersji i wsparcie techniczne. Aby zachować ciągłość zgodności programu z przepisami zalecane jest korzystanie z aktualizacji. Czy chcesz teraz zamówić aktualizacje i wsparcie na kolejny okres?"))
                        {
                            Links.GoToBuyUpdates();
                            return;
                        }
                    }

                    Links.GoToWhatsNew();
                    UpdateManager.Install(true);
                }
            }
        }

        /// <summary>
        /// Handles three states: already downloaded (offer restart and install), downloading
        /// (inform), or neither. In the last case a current version needs confirmation, and an
        /// expired update license is first offered the purchase page. The download is preceded by a
        /// backup export, and the poll timer is started to announce completion.
        /// </summary>
        public void UpgradeClick(object sender, EventArgs e)
        {
            if (UpdateManager.IsDownloaded)
            {
                if (Controller.QuestionYesNo("Aktualizacja została już pobrana. W celu wprowadzenia zmian uruchom ponownie program. Czy chcesz teraz ponownie uruchomić program?"))
                {
                    Links.GoToWhatsNew();
                    UpdateManager.Install(true);
                }
            }
            else if (UpdateManager.IsDownloading)
            {
                Controller.Information("Aktualizacja jest obecnie w trakcie pobierania.");
            }
            else
            {
                if (License.IsUpgraded)
                {
                    if (!Controller.QuestionYesNo("Obecnie używasz aktualnej wersji programu. Czy mimo to chcesz dokonać aktualizacji?")) return;

                    if (!License.IsUpdate)
                    {
                        if (Controller.QuestionYesNo("Okres bezpłatnych aktualizacji i wsparcia dobiegł końca. Ze względu na zmiany przepisów prawa zalecane jest wykonanie aktualizacji w celu zachowania zgodności programu i generowanych dokumentów z aktualnie obowiązującymi przepisami. Czy chcesz zamówić teraz aktualizacje?"))
                        {
                            Links.GoToBuyUpdates();
                            return;
                        }
                    }
                }

                FormMessageBox.Information("Rozpoczęto pobieranie aktualizacji. Zostaniesz powiadomiony o zakończeniu.");
                timerUpdated.Start();

                Export export = new Export();
                string fileNameBackup = export.GetAutoFileName();
                export.ExportToFile(fileNameBackup);
                UpdateManager.Download();
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Controls are added from the fill panel outwards, and WinForms docks the last-added
        /// control first. So `menuStrip` ends up on top, then the 1-pixel separator panels and the
        /// toolbar, and `panelWorkspace` fills the rest.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.menuStrip = new MenuStrip();
            this.panel1 = new Panel();
            this.toolStrip = new ToolStrip();
            this.panel2 = new Panel();
            this.panel3 = new Panel();
            this.panel4 = new Panel();
            this.panelWorkspace = new Panel();
            this.timerLicense = new Timer(this.components);
            this.timerUpdated = new Timer(this.components);
            this.SuspendLayout();
            // 
            // menuStrip
            // 
            this.menuStrip.ImageScalingSize = new Size(20, 20);
            this.menuStrip.Location = new Point(0, 0);
            this.menuStrip.Name = "menuStrip";
            this.menuStrip.RenderMode = ToolStripRenderMode.System;
            this.menuStrip.Size = new Size(1512, 24);
            this.menuStrip.TabIndex = 0;
            // 
            // panel1
            // 
            this.panel1.BackColor = Color.Silver;
            this.panel1.Dock = DockStyle.Top;
            this.panel1.Location = new Point(0, 24);
            this.panel1.Margin = new Padding(4, 4, 4, 4);
            this.panel1.Name = "panel1";
            this.panel1.Size = new Size(1512, 1);
            this.panel1.TabIndex = 2;
            // 
            // toolStrip
            // 
            this.toolStrip.GripStyle = ToolStripGripStyle.Hidden;
            this.toolStrip.ImageScalingSize = new Size(32, 32);
            this.toolStrip.Location = new Point(0, 25);
            this.toolStrip.Name = "toolStrip";
            this.toolStrip.Padding = new Padding(0);
            this.toolStrip.Size = new Size(1512, 25);
            this.toolStrip.TabIndex = 4;
            // 
            // panel2
            // 
            this.panel2.BackColor = Color.Silver;
            this.panel2.Dock = DockStyle.Top;
            this.panel2.ForeColor = SystemColors.ControlText;
            this.panel2.Location = new Point(0, 50);
            this.panel2.Margin = new Padding(4, 4, 4, 4);
            this.panel2.Name = "panel2";
            this.panel2.Size = new Size(1512, 1);
            this.panel2.TabIndex = 5;
            // 
            // panel3
            // 
            this.panel3.Dock = DockStyle.Top;
            this.panel3.Location = new Point(0, 51);
            this.panel3.Margin = new Padding(4, 4, 4, 4);
            this.panel3.Name = "panel3";
            this.panel3.Size = new Size(1512, 1);
            this.panel3.TabIndex = 6;
            // 
            // panel4
            // 
            this.panel4.BackColor = Color.Silver;
            this.panel4.Dock = DockStyle.Top;
            this.panel4.Location = new Point(0, 52);
            this.panel4.Margin = new Padding(4, 4, 4, 4);
            this.panel4.Name = "panel4";
            this.panel4.Size = new Size(1512, 1);
            this.panel4.TabIndex = 7;
            // 
            // panelWorkspace
            // 
            this.panelWorkspace.Dock = DockStyle.Fill;
            this.panelWorkspace.Location = new Point(0, 53);
            this.panelWorkspace.Margin = new Padding(4, 4, 4, 4);
            this.panelWorkspace.Name = "panelWorkspace";
            this.panelWorkspace.Size = new Size(1512, 803);
            this.panelWorkspace.TabIndex = 8;
            // 
            // timerLicense
            // 
            this.timerLicense.Tick += new EventHandler(this.TimerTick);
            // 
            // timerUpdated
            // 
            this.timerUpdated.Interval = 5000;
            this.timerUpdated.Tick += new EventHandler(this.timerUpdatedTick);
            // 
            // FormMain
            // 
            this.AutoScaleDimensions = new SizeF(8F, 16F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.panelWorkspace);
            this.Controls.Add(this.panel4);
            this.Controls.Add(this.panel3);
            this.Controls.Add(this.panel2);
            this.Controls.Add(this.toolStrip);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.menuStrip);
            this.MainMenuStrip = this.menuStrip;
            this.Margin = new Padding(4, 4, 4, 4);
            this.MinimumSize = new Size(847, 580);
            this.Name = "FormMain";
            this.Text = "FormMain";
            this.Activated += new EventHandler(this.FormMainActivated);
            this.FormClosed += new FormClosedEventHandler(this.FormMainFormClosed);
            this.Load += new EventHandler(this.FormMainLoad);
            this.SizeChanged += new EventHandler(this.FormMainSizeChanged);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
