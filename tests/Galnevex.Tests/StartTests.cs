/*
 * Checks, for each program, the toolbar captions and the default window after start, and the trial
 * period counted from the dates in License.dat. The start test reads its results back from the
 * program's application domain. The trial test rewrites License.dat, reinitializes License and
 * answers the program's dialogs from Application.Idle.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Galnevex.Library.Data;
using Xunit;

namespace Galnevex.Tests
{
    // Each program is started through its own Main (BackupTests.Run, job "Start"); with a connection string (an empty MariaDB
    // database of test.sh) it runs on MySQL from connection.xml and makes its tables there.
    public class StartTests
    {
        [Theory]
        [InlineData("002_BudzetDomowy/Galnevex.BudzetDomowy.WinForms",
            "Wydatki|Dochody|Kategorie|Miejsca|Źródla dochodów|Portfele|Wydatki stałe|Przypomnienia|Zestawienia|Dodatki|Konfiguracja|Przełącz firmę", null)]
        [InlineData("002_BudzetDomowy/Galnevex.BudzetDomowy.WinForms",
            "Wydatki|Dochody|Kategorie|Miejsca|Źródla dochodów|Portfele|Wydatki stałe|Przypomnienia|Zestawienia|Dodatki|Konfiguracja|Przełącz firmę", "GALNEVEX_MYSQL_EMPTY")]
        [InlineData("003_InwestorBudowlanyData/Galnevex.InwestorBudowlany.WinForms",
            "Wydatki|Etapy budowy|Dostawcy i wykonawcy|Przypomnienia|Zestawienia|Dodatki|Konfiguracja|Przełącz firmę", null)]
        public void ProgramStartsWithToolbarAndDefaultWindowAndCloses(string project, string toolbar, string mySql)
        {
            string folder = BackupTests.NewFolder();
            // Only the MySQL row writes connection.xml into the program folder; the other rows
            // start with no connection file.
            if (mySql != null)
                File.WriteAllText(Path.Combine(folder, "connection.xml"), "<ConnectionConfig><Method>Remote</Method><Driver>MySQL</Driver><ConnectionString>" + Environment.GetEnvironmentVariable(mySql) + "</ConnectionString></ConnectionConfig>");

            AppDomain domain = BackupTests.Run("Start", folder, project);
            try
            {
                Assert.Equal(toolbar, (string)domain.GetData("toolbar"));
                Assert.Equal("Wydatki", (string)domain.GetData("hosted"));
                // database.db is expected in the folder in every row, the MySQL one included.
                Assert.True(File.Exists(Path.Combine(folder, "database.db")));
            }
            finally
            {
                // Unloaded in finally, so a failed assertion does not leave the program's domain
                // loaded.
                AppDomain.Unload(domain);
            }
        }

        [Fact]
        public void TrialCountedFromTheFirstStartInLicenseDatLocksTheProgramAtItsEnd()
        {
            new Galnevex.BudzetDomowy.Data.BudzetDomowy();
            string fileName = Path.Combine(Utils.CurrentPath, "License.dat"), shown = "";
            Func<int, bool> lockedAfter = days =>
            {
                // Both lines of License.dat get the date from the given number of days ago.
                // License.Initialize rereads the file before CheckLocked decides.
                File.WriteAllLines(fileName, Enumerable.Repeat(DateTime.Today.AddDays(-days).ToString("yyyy-MM-dd"), 2));
                License.Initialize();
                return Main.CheckLocked();
            };
            // A modal dialog would block CheckLocked, so on each Idle every open modal form is
            // closed with OK and its title appended to shown.
            EventHandler answer = (sender, e) => Application.OpenForms.Cast<Form>().Where(form => form.Modal).ToList().ForEach(form => { shown += form.Text; form.DialogResult = DialogResult.OK; });
            Controller.IController = new Galnevex.WinForms.WinFormsController();
            Application.Idle += answer;
            try
            {
                // One day before the end of the trial the program is not locked, and on the last
                // day it is. Only that check may show a dialog, and its title must be
                // Main.Subtitle.
                Assert.Equal(new[] { false, true }, new[] { License.TrialDays - 1, License.TrialDays }.Select(lockedAfter));
                Assert.Equal(Main.Subtitle, shown);
                // With no License.dat the program starts unlocked and writes today's date as the
                // first start.
                File.Delete(fileName);
                License.Initialize();
                Assert.False(Main.CheckLocked());
                Assert.Equal(DateTime.Today.ToString("yyyy-MM-dd"), File.ReadAllLines(fileName)[0]);
            }
            finally
            {
                // The Idle handler, the controller and the file are removed, so later tests start
                // without them.
                Application.Idle -= answer;
                Controller.IController = null;
                File.Delete(fileName);
            }
        }
    }
}
