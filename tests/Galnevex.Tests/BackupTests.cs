/*
 * Runs one of the WinForms programs in its own AppDomain and checks backups, imports and a new
 * database through the program's own classes. Run copies the program's build output and this test
 * assembly into a fresh folder, stores a job name in the domain data, attaches the ProgramProbe
 * Idle handler and then executes the program. Once the main window shows a hosted form and a
 * toolbar, the probe runs that job, writes its results back with SetData and closes the main
 * window, which lets ExecuteAssembly return. Each test then reads the results with GetData and
 * unloads the domain. The backup frequency test runs in the test process instead.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Galnevex.Library.Data;
using Galnevex.WinForms;
using Xunit;
using BD = Galnevex.BudzetDomowy.Data;

namespace Galnevex.Tests
{
    /// <summary>
    /// Kopie danych (Export / Import, kopia przy zamykaniu programu, Archiwizacja) i nowa baza z szablonu. Eksport zapisuje w nagłówku
    /// wersję programu startowego, a szablon bazy nosi jego nazwę, więc te czynności biegną w uruchomionym programie (Run, ProgramProbe).
    /// </summary>
    [Collection("DataBase")]
    public class BackupTests
    {
        /// <summary>
        /// Returns after the program's message loop ends, which happens when ProgramProbe closes
        /// the main window. The caller must unload the returned domain.
        /// </summary>
        internal static AppDomain Run(string job, string folder, string project = "002_BudzetDomowy/Galnevex.BudzetDomowy.WinForms")
        {
            string program = Path.GetFileName(project);
            // A .db file is copied only when its name matches the program, e.g.
            // "Galnevex.BudzetDomowy.WinForms.db", so the program gets its own template and no
            // other database.
            foreach (string file in Directory.GetFiles(Path.Combine(TestDataBase.RootFolder, project, "bin", "Debug", "net48")))
                if (!file.EndsWith(".db") || Path.GetFileNameWithoutExtension(file) == program)
                    File.Copy(file, Path.Combine(folder, Path.GetFileName(file)), true);
            // DoCallBack and the program's domain must load ProgramProbe from the ApplicationBase
            // folder, so the test assembly is copied there too.
            File.Copy(typeof(ProgramProbe).Assembly.Location, Path.Combine(folder, "Galnevex.Tests.dll"), true);

            // The trailing separator makes BaseDirectory inside the domain equal folder plus
            // separator, which the Archiwizacja test compares against.
            AppDomain domain = AppDomain.CreateDomain(program, null, new AppDomainSetup { ApplicationBase = folder + Path.DirectorySeparatorChar });
            domain.SetData("job", job);
            // Runs inside the new domain before the program starts, so the Idle handler is already
            // attached when its message loop begins.
            domain.DoCallBack(ProgramProbe.Install);
            domain.ExecuteAssembly(Path.Combine(folder, program + ".exe"));
            return domain;
        }

        internal static string NewFolder()
        {
            // A GUID in "N" format gives each test a folder of its own, so runs never share files.
            string folder = Path.Combine(Path.GetTempPath(), "galnevex-backup-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }

        /// <summary>
        /// Builds a 258-byte block of zeros with "ZBD" at offset 0 and the subtitle from offset 6.
        /// Header("In") puts "In" in bytes 6 and 7, and the database bytes that follow start at
        /// offset 258, where the export test expects the SQLite signature.
        /// </summary>
        private static byte[] Header(string subtitle)
        {
            byte[] header = new byte[258];
            Encoding.ASCII.GetBytes("ZBD").CopyTo(header, 0);
            Encoding.ASCII.GetBytes(subtitle).CopyTo(header, 6);
            return header;
        }

        [Fact]
        public void ExportToZbdThenImportRestoresTheExportedData()
        {
            string folder = NewFolder();
            AppDomain domain = Run("ExportImport", folder);
            try
            {
                // The export returns Exported, and the same export to a .txt name returns Error.
                // The change leaves only expense 1 at 99. The import brings back both expenses and
                // two categories, so the category added after the export is gone.
                Assert.Equal("Exported", domain.GetData("export"));
                Assert.Equal("Error", domain.GetData("other"));
                Assert.Equal("Żywność 99", domain.GetData("changed"));
                Assert.Equal("Imported", domain.GetData("import"));
                Assert.Equal("Żywność 45.5,Transport 210|2", domain.GetData("restored"));
            }
            finally
            {
                AppDomain.Unload(domain);
            }
            byte[] bytes = File.ReadAllBytes(Path.Combine(folder, "kopie", "kopia.zbd"));
            Assert.Equal("ZBD", Encoding.ASCII.GetString(bytes, 0, 3));
            // Bytes 6 and 7 hold the first two letters of the program's subtitle.
            Assert.Equal("Bu", Encoding.ASCII.GetString(bytes, 6, 2));
            Assert.Equal("SQLite format 3", Encoding.ASCII.GetString(bytes, 258, 15));
        }

        [Fact]
        public void ImportRefusesCopiesOfAnotherProgramOrFormatAndKeepsTheData()
        {
            string folder = NewFolder();
            string files = Directory.CreateDirectory(Path.Combine(folder, "pliki")).FullName;
            string template = Path.Combine(TestDataBase.RootFolder, "003_InwestorBudowlanyData", "Galnevex.InwestorBudowlany.WinForms", "bin", "Debug", "net48", "Galnevex.InwestorBudowlany.WinForms.db");
            // Kopia Inwestora Budowlanego ("In" w nagłówku), stara kopia z bazą Microsoft Access (przenosi ją tylko ImportZBD
            // przez sterownik ODBC Accessa), plik .db, który nie jest bazą SQLite, i baza SQLite innego programu (bez _SETTING).
            File.WriteAllBytes(Path.Combine(files, "inwestor.zbd"), Header("In").Concat(File.ReadAllBytes(template)).ToArray());
            File.WriteAllBytes(Path.Combine(files, "access.zbd"), Header("Bu").Concat(Encoding.ASCII.GetBytes("\0\u0001\0\0Standard Jet DB\0")).Concat(new byte[2048]).ToArray());
            File.WriteAllText(Path.Combine(files, "notatka.db"), "to nie jest baza danych");
            // Starts from an empty file, and the driver turns it into an SQLite database with a
            // single OSOBA table.
            File.WriteAllBytes(Path.Combine(files, "obca.db"), new byte[0]);
            DataBaseSQLite obca = new DataBaseSQLite();
            obca.Open(Path.Combine(files, "obca.db"));
            obca.Command("CREATE TABLE OSOBA (ID INTEGER, NAZWISKO TEXT)");
            obca.Close();

            AppDomain domain = Run("Refuse", folder);
            try
            {
                // Each of the four files gives Error, and the two expenses added before the
                // imports are still there afterwards.
                Assert.Equal("Error,Error,Error,Error", domain.GetData("import"));
                Assert.Equal("Żywność 45.5,Transport 210", domain.GetData("expenses"));
            }
            finally
            {
                AppDomain.Unload(domain);
            }
        }

        [Fact]
        public void BackupFrequencyDecidesWhenABackupIsDue()
        {
            // Runs against the test database in this process and does not start the program.
            TestDataBase.ConnectBudzetDomowy();

            // Nigdy niewykonana czynność jest należna; domyślnie kopia co 1 dzień, eksport na nośnik co 30 dni, 0 - nigdy.
            Assert.True(BackupFrequency.CheckTimeAction("BackupOnClose"));
            BackupFrequency.ConfirmAction("BackupOnClose");
            Assert.False(BackupFrequency.CheckTimeAction("BackupOnClose"));
            // Yesterday with a frequency of 1 day makes the backup due again.
            Settings.WriteDate("BackupFrequency", "BackupOnCloseDate", DateTime.Today.AddDays(-1));
            Assert.True(BackupFrequency.CheckTimeAction("BackupOnClose"));
            // A frequency of 0 turns the action off even though its last date is yesterday.
            Settings.WriteInt("BackupFrequency", "BackupOnClose", 0);
            Assert.False(BackupFrequency.CheckTimeAction("BackupOnClose"));
            // Copy defaults to 30 days, so 29 days ago is not yet due and exactly 30 days ago is
            // due.
            Settings.WriteDate("BackupFrequency", "CopyDate", DateTime.Today.AddDays(-29));
            Assert.False(BackupFrequency.CheckTimeAction("Copy"));
            Settings.WriteDate("BackupFrequency", "CopyDate", DateTime.Today.AddDays(-30));
            Assert.True(BackupFrequency.CheckTimeAction("Copy"));
        }

        [Fact]
        public void ArchiwizacjaInConfigurationSetsTheBackupOnCloseAndItsListRestoresTheBackup()
        {
            string folder = NewFolder();
            AppDomain domain = Run("Archiwizacja", folder);
            // The default backup folder, read before the job changes it, is the program folder
            // with its trailing separator.
            Assert.Equal(folder + Path.DirectorySeparatorChar, domain.GetData("default"));
            AppDomain.Unload(domain);
            // Closing the program after the configuration change wrote exactly one backup into the
            // new folder.
            string[] backups = Directory.GetFiles(Path.Combine(folder, "Archiwum"));
            Assert.Matches("^Budżet Domowy kopia danych dla .*\\.zbd$", Path.GetFileName(Assert.Single(backups)));

            // Przy następnym uruchomieniu kopia z listy w zakładce Archiwizacja wraca; kopia co 2 dni, a ostatnia była wczoraj.
            domain = Run("Przywroc", folder);
            try
            {
                Assert.Equal(Path.GetFileName(backups[0]) + "|Żywność 45.5,Transport 210", domain.GetData("restored"));
                // The date read at the start of the second run is today, left by the backup that
                // the first run made when it closed.
                Assert.Equal(DateTime.Today, domain.GetData("date"));
            }
            finally
            {
                AppDomain.Unload(domain);
            }
            // The job sets the last backup to yesterday. With a frequency of 2 days this is only 1
            // day, so closing writes no new file and the folder stays as it was.
            Assert.Equal(backups, Directory.GetFiles(Path.Combine(folder, "Archiwum")));
        }

        [Fact]
        public void NewDataBaseMadeFromTheTemplateOpensWithTheProgramsTables()
        {
            string folder = NewFolder();
            AppDomain domain = Run("NewDataBase", folder);
            try
            {
                // The new database file is named after the company in the program folder. The
                // sorted list of databases shows it next to the default profile.
                Assert.Equal(Path.Combine(folder, "Nowa firma.db"), domain.GetData("fileName"));
                Assert.Equal("Mój profil|Nowa firma", domain.GetData("dataBases"));
                Assert.Equal("11", domain.GetData("version"));
                Assert.Subset(((string)domain.GetData("tables")).Split('|').ToHashSet(),
                    new[] { "WYDATEK", "DOCHOD", "KATEGORIA", "MIEJSCE", "PORTFEL", "ZRODLO", "_SETTING", "_VIEW", "_USER" }.ToHashSet());
            }
            finally
            {
                AppDomain.Unload(domain);
            }
            // Ustawienia okna Wydatki zapisała każda baza dla siebie: poprzednia przed przełączeniem, nowa przy zamknięciu programu
            // (pamięć ustawień widoków GridColumns pochodzi po przełączeniu z nowej bazy).
            TestDataBase.Close();
            // Reopens each file here with the SQLite driver to count the rows that each database
            // saved in _VIEW.
            DataBase.DataBaseDriver = new DataBaseSQLite();
            foreach (string name in new[] { "database.db", "Nowa firma.db" })
            {
                DataBase.Open(Path.Combine(folder, name));
                Assert.Equal(1L, DataFunctions.Count("_VIEW", "PATH = 'Galnevex.BudzetDomowy.Data.BrowserWydatki'"));
                DataBase.Close();
            }
        }
    }

    /// <summary>
    /// Runs inside the program's domain and reports back only through that domain's data, which Set
    /// writes and the test reads with GetData.
    /// </summary>
    public static class ProgramProbe
    {
        /// <summary>
        /// Static per domain. Set before the job runs, so Idle events raised during the job, for
        /// example by modal loops, do not start it again.
        /// </summary>
        private static bool done;

        public static void Install()
        {
            Application.Idle += OnIdle;
        }

        private static void Set(string name, object value)
        {
            AppDomain.CurrentDomain.SetData(name, value);
        }

        /// <summary>
        /// Lists expenses by ID as "category amount" with invariant formatting, e.g. 45.5 and 210
        /// become "Żywność 45.5,Transport 210".
        /// </summary>
        private static string Expenses()
        {
            BD.BrowserWydatki browser = new BD.BrowserWydatki();
            browser.Open();
            return string.Join(",", browser.DataTable.Rows.Cast<DataRow>().OrderBy(r => Convert.ToInt64(r["ID_WYDATEK"]))
                .Select(r => r["KATEGORIA_IDENTYFIKATOR"] + " " + Convert.ToDecimal(r["KWOTA"]).ToString(CultureInfo.InvariantCulture)));
        }

        /// <summary>
        /// Inserts two categories, one wallet and two expenses of 45.5 and 210, which the tests'
        /// expected strings are built from.
        /// </summary>
        private static void AddTwoExpenses()
        {
            DataBase.Command(@"INSERT INTO KATEGORIA VALUES (1, 0, 'Żywność', 0), (2, 0, 'Transport', 0);
                INSERT INTO PORTFEL (ID_PORTFEL, IDENTYFIKATOR) VALUES (1, 'Gotówka');
                INSERT INTO WYDATEK (ID_WYDATEK, DATA, ID_KATEGORIA, ID_PORTFEL, OPIS, KWOTA) VALUES
                    (1, '2026-12-01', 1, 1, 'Zakupy', 45.5), (2, '2026-12-05', 2, 1, 'Paliwo', 210)");
        }

        private static void OnIdle(object sender, EventArgs e)
        {
            // Works on a copy of the list, because closing forms while looping would change
            // OpenForms.
            foreach (Form form in Application.OpenForms.Cast<Form>().ToList())
            {
                if (form.Modal)
                {
                    // A dialog is recorded once, when it is first seen with no result yet.
                    if (form.DialogResult == DialogResult.None)
                        Set("modals", AppDomain.CurrentDomain.GetData("modals") + form.Text + "|");
                    // Setting DialogResult closes the modal dialog. The Przywroc job answers Yes
                    // and every other job answers Cancel.
                    form.DialogResult = (string)AppDomain.CurrentDomain.GetData("job") == "Przywroc" ? DialogResult.Yes : DialogResult.Cancel;
                }
                else if (form is FormMain && form.Visible && !done)
                {
                    // Gdy pokażą się pasek narzędzi FormMain i okno w jego obszarze roboczym; "Start" (też Inwestora) tylko je zapisuje.
                    Control[] controls = Descendants(form).ToArray();
                    Form hosted = controls.OfType<Form>().FirstOrDefault();
                    ToolStrip toolStrip = controls.OfType<ToolStrip>().FirstOrDefault(t => !(t is MenuStrip) && t.FindForm() == form && t.Items.Count > 0);
                    // Waits for a later Idle event until both the hosted form and the toolbar
                    // exist.
                    if (hosted == null || toolStrip == null)
                        continue;
                    done = true;
                    Set("toolbar", string.Join("|", toolStrip.Items.Cast<ToolStripItem>().Select(i => i.Text)));
                    Set("hosted", hosted.Text);
                    if ((string)AppDomain.CurrentDomain.GetData("job") != "Start")
                        Job((string)AppDomain.CurrentDomain.GetData("job"));
                    // Closing the main window ends the message loop, so Run returns to the test.
                    form.Close();
                }
            }
        }

        private static void Job(string job)
        {
            // Ends with a separator, because Run sets ApplicationBase that way.
            string folder = AppDomain.CurrentDomain.BaseDirectory;
            switch (job)
            {
                case "ExportImport":
                    AddTwoExpenses();
                    string fileName = Path.Combine(folder, "kopie", "kopia.zbd");
                    Set("export", new Export().ExportToFile(fileName).ToString());
                    Set("other", new Export().ExportToFile(Path.Combine(folder, "kopie", "kopia.txt")).ToString());
                    // Changes the data after the export, so the import has something to undo.
                    DataBase.Command("DELETE FROM WYDATEK WHERE ID_WYDATEK = 2; UPDATE WYDATEK SET KWOTA = 99 WHERE ID_WYDATEK = 1; INSERT INTO KATEGORIA VALUES (3, 0, 'Rozrywka', 0)");
                    Set("changed", Expenses());
                    // Jak Dane > Import danych (FormView.ImportClick): import i ponowne otwarcie bazy.
                    Set("import", new Import().ImportFromFile(fileName).ToString());
                    FormController.ChangeDataBase(DataBase.FileName);
                    Set("restored", Expenses() + "|" + DataFunctions.Count("KATEGORIA"));
                    break;
                case "Refuse":
                    AddTwoExpenses();
                    // Each file gets a new Import, and the results are joined in file order.
                    Set("import", string.Join(",", new[] { "inwestor.zbd", "access.zbd", "notatka.db", "obca.db" }.Select(name => new Import().ImportFromFile(Path.Combine(folder, "pliki", name)))));
                    Set("expenses", Expenses());
                    break;
                case "Archiwizacja":
                    AddTwoExpenses();
                    // Jak Konfiguracja > Archiwizacja > Zapisz
                    Configuration configuration = new BD.ConfigurationBudzetDomowy();
                    configuration.Update(0);
                    // Records the default folder before it is replaced by the Archiwum subfolder.
                    Set("default", configuration["Program.BackupDirectory"].AsString);
                    configuration["Program.BackupDirectory"].Value = Path.Combine(folder, "Archiwum");
                    configuration["BackupFrequency.BackupOnClose"].Value = 2;
                    configuration.Commit();
                    break;
                case "Przywroc":
                    Set("date", Settings.ReadDate("BackupFrequency", "BackupOnCloseDate", DateTime.MinValue));
                    DataBase.Command("DELETE FROM WYDATEK");
                    configuration = new BD.ConfigurationBudzetDomowy();
                    configuration.Update(0);
                    // The grid is taken before Rollback and used afterwards to open the backup
                    // list.
                    Grid backups = configuration.Sections.Single(section => section.Caption == "Archiwizacja").Grid;
                    configuration.Rollback();
                    backups.Open();
                    // Selects the first backup and calls the Przywróć option's handler directly.
                    backups.SelectedRows = new Collection<DataRow> { backups.DataTable.Rows[0] };
                    backups.Options.Single(option => option.Caption == "Przywróć").OnClick(null, EventArgs.Empty);
                    Set("restored", backups.DataTable.Rows[0]["PLIK"] + "|" + Expenses());
                    // Makes the last backup yesterday, so with a frequency of 2 days no backup is
                    // due when this run closes.
                    Settings.WriteDate("BackupFrequency", "BackupOnCloseDate", DateTime.Today.AddDays(-1));
                    break;
                case "Waluty":
                    // Okno Dodatki > Kursy walut NBP z notowaniami z 2024-01-05: kurs zakupu forinta
                    Settings.WriteString("WebServices", "Url", TestDataBase.ServicesUrl);
                    Settings.WriteDate("Waluty", "Data", new DateTime(2024, 1, 5));
                    FormBrowser window = (FormBrowser)FormController.CreateWindow(typeof(BD.BudzetDomowy).Assembly.GetType("Galnevex.BudzetDomowy.Data.BrowserWaluty"));
                    window.Show();
                    // Single throws unless exactly one row has the code HUF. The formatted value
                    // shows the buy rate as the window displays it.
                    Set("huf", window.DataGridViewManager.DataGridView.Rows.Cast<DataGridViewRow>().Single(row => (string)row.Cells["KOD"].Value == "HUF").Cells["KUPNO"].FormattedValue);
                    window.Close();
                    break;
                case "Kategorie":
                    // Okno Kategorie: Dom z podkategorią Prąd (zwiniętą) i tyle kategorii, że drzewo się przewija.
                    DataBase.Command("INSERT INTO KATEGORIA VALUES (1, 0, 'Dom', 0), (2, 1, 'Prąd', 0)");
                    // Adds categories 3 to 40, named "Kategoria 03" to "Kategoria 40", so the tree
                    // needs scrolling.
                    for (int i = 3; i <= 40; i++)
                        DataBase.Command("INSERT INTO KATEGORIA VALUES (" + i + ", 0, 'Kategoria " + i.ToString("00") + "', 0)");
                    FormController.ShowInternal(typeof(BD.TreeKategorie), FormController.FormMain);
                    TreeView treeView = Descendants(FormController.FormMain).OfType<TreeView>().Single(t => t.FindForm() is FormTree);
                    TreeViewManager manager = (TreeViewManager)treeView.Tag;
                    // Selects the child of Dom and records the Id the manager reports afterwards.
                    manager.Id = 2;
                    Set("collapsed", manager.Id);
                    // Kategoria 05, strzałka w dół (jak ją dostaje drzewo: bez menedżera okien SendKeys nie ma dokąd pisać) i Zmień;
                    // potem Kategoria 10 przewinięta na górę drzewa i Zmień
                    manager.Id = 5;
                    // OnKeyDown is protected, so reflection is used to call it.
                    typeof(TreeView).GetMethod("OnKeyDown", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(treeView, new object[] { new KeyEventArgs(Keys.Down) });
                    manager.UpdateClick(null, EventArgs.Empty);
                    manager.Id = 10;
                    // Scrolls the selected node to the top of the tree before the second change.
                    treeView.TopNode = treeView.SelectedNode;
                    manager.UpdateClick(null, EventArgs.Empty);
                    break;
                case "NewDataBase":
                    // Jak Inne firmy > Dodaj (FormDataBaseAdd.Save), potem wybór firmy z listy (FormView.DataBaseClick).
                    DataBaseManager.CreateDataBase("Nowa firma");
                    DataBaseManager.CreateDataBasesList();
                    // Switches to the new database by the file name found in the rebuilt list.
                    FormController.ChangeDataBase(DataBaseManager.DataBaseItems.First(i => i.Name == "Nowa firma").FileName);
                    Set("fileName", DataBase.FileName);
                    Set("dataBases", string.Join("|", DataBaseManager.DataBaseItems.Select(i => i.Name).OrderBy(n => n)));
                    Set("version", Settings.ReadString("DataBase", "Version"));
                    Set("tables", string.Join("|", DataBase.DataSet.Tables.Cast<DataTable>().Select(t => t.TableName)));
                    break;
            }
        }

        /// <summary>
        /// Walks the control tree depth first, returning each child before its own descendants.
        /// </summary>
        private static IEnumerable<Control> Descendants(Control control)
        {
            foreach (Control child in control.Controls)
            {
                yield return child;
                foreach (Control descendant in Descendants(child))
                    yield return descendant;
            }
        }
    }
}
