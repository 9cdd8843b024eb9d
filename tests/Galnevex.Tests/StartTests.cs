using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Galnevex.Library.Data;
using Xunit;

namespace Galnevex.Tests
{
    // Each program is started through its own Main (AppDomain.ExecuteAssembly, so that the program is the entry
    // assembly) in a fresh copy of its output folder. The probe answers every dialog with Cancel, records the toolbar
    // and the window hosted in FormMain's workspace, then closes FormMain as a user would. With a connection string
    // (an empty MariaDB database of test.sh) the program runs on MySQL from connection.xml and makes its tables there.
    public class StartTests
    {
        [Theory]
        [InlineData("002_BudzetDomowy/Galnevex.BudzetDomowy.WinForms", "Galnevex.BudzetDomowy.WinForms",
            "Wydatki|Dochody|Kategorie|Miejsca|Źródla dochodów|Portfele|Wydatki stałe|Przypomnienia|Zestawienia|Dodatki|Konfiguracja|Przełącz firmę", null)]
        [InlineData("002_BudzetDomowy/Galnevex.BudzetDomowy.WinForms", "Galnevex.BudzetDomowy.WinForms",
            "Wydatki|Dochody|Kategorie|Miejsca|Źródla dochodów|Portfele|Wydatki stałe|Przypomnienia|Zestawienia|Dodatki|Konfiguracja|Przełącz firmę", "GALNEVEX_MYSQL_EMPTY")]
        [InlineData("003_InwestorBudowlanyData/Galnevex.InwestorBudowlany.WinForms", "Galnevex.InwestorBudowlany.WinForms",
            "Wydatki|Etapy budowy|Dostawcy i wykonawcy|Przypomnienia|Zestawienia|Dodatki|Konfiguracja|Przełącz firmę", null)]
        public void ProgramStartsWithToolbarAndDefaultWindowAndCloses(string project, string assemblyName, string toolbar, string mySql)
        {
            string folder = Path.Combine(Path.GetTempPath(), "galnevex-start-" + Guid.NewGuid().ToString("N"));
            string output = Path.Combine(TestDataBase.RootFolder, project, "bin", "Debug", "net48");
            Directory.CreateDirectory(folder);
            foreach (string file in Directory.GetFiles(output))
                if (!file.EndsWith(".db") || Path.GetFileNameWithoutExtension(file) == assemblyName)
                    File.Copy(file, Path.Combine(folder, Path.GetFileName(file)));
            File.Copy(typeof(StartProbe).Assembly.Location, Path.Combine(folder, "Galnevex.Tests.dll"), true);
            if (mySql != null)
                File.WriteAllText(Path.Combine(folder, "connection.xml"), "<ConnectionConfig><Method>Remote</Method><Driver>MySQL</Driver><ConnectionString>" + Environment.GetEnvironmentVariable(mySql) + "</ConnectionString></ConnectionConfig>");

            AppDomain domain = AppDomain.CreateDomain(assemblyName, null, new AppDomainSetup { ApplicationBase = folder + Path.DirectorySeparatorChar });
            try
            {
                domain.DoCallBack(StartProbe.Install);
                domain.ExecuteAssembly(Path.Combine(folder, assemblyName + ".exe"));

                Assert.Equal(toolbar, (string)domain.GetData("toolbar"));
                Assert.Equal("Wydatki", (string)domain.GetData("hosted"));
                Assert.True((bool)domain.GetData("closed"));
                Assert.True(File.Exists(Path.Combine(folder, "database.db")));
            }
            finally
            {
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
                File.WriteAllLines(fileName, Enumerable.Repeat(DateTime.Today.AddDays(-days).ToString("yyyy-MM-dd"), 2));
                License.Initialize();
                return Main.CheckLocked();
            };
            EventHandler answer = (sender, e) => Application.OpenForms.Cast<Form>().Where(form => form.Modal).ToList().ForEach(form => { shown += form.Text; form.DialogResult = DialogResult.OK; });
            Controller.IController = new Galnevex.WinForms.WinFormsController();
            Application.Idle += answer;
            try
            {
                Assert.Equal(new[] { false, true }, new[] { License.TrialDays - 1, License.TrialDays }.Select(lockedAfter));
                Assert.Equal(Main.Subtitle, shown);
                File.Delete(fileName);
                License.Initialize();
                Assert.False(Main.CheckLocked());
                Assert.Equal(DateTime.Today.ToString("yyyy-MM-dd"), File.ReadAllLines(fileName)[0]);
            }
            finally
            {
                Application.Idle -= answer;
                Controller.IController = null;
                File.Delete(fileName);
            }
        }
    }

    public static class StartProbe
    {
        public static void Install()
        {
            AppDomain.CurrentDomain.SetData("closed", false);
            Application.Idle += OnIdle;
        }

        private static void OnIdle(object sender, EventArgs e)
        {
            foreach (Form form in Application.OpenForms.Cast<Form>().ToList())
            {
                if (form.Modal)
                {
                    form.DialogResult = DialogResult.Cancel;
                }
                else if (form.GetType().Name == "FormMain" && form.Visible && AppDomain.CurrentDomain.GetData("toolbar") == null)
                {
                    List<Control> controls = Descendants(form).ToList();
                    Form hosted = controls.OfType<Form>().FirstOrDefault();
                    ToolStrip toolStrip = controls.OfType<ToolStrip>().FirstOrDefault(t => !(t is MenuStrip) && t.FindForm() == form && t.Items.Count > 0);
                    if (hosted == null || toolStrip == null)
                        continue;
                    AppDomain.CurrentDomain.SetData("toolbar", string.Join("|", toolStrip.Items.Cast<ToolStripItem>().Select(i => i.Text)));
                    AppDomain.CurrentDomain.SetData("hosted", hosted.Text);
                    form.FormClosed += (s, a) => AppDomain.CurrentDomain.SetData("closed", true);
                    form.Close();
                }
            }
        }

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
