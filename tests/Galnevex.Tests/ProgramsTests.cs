/*
 * Drives the programs' data classes without windows. Editors are filled the way a form would fill
 * them and their computed fields checked. BudzetDomowy's first connection must set up users and
 * settings once. Report SQL runs over hand-made rows for March 2024, and the Kategorie window runs
 * in a separate application domain. Fill and Report are the shared helpers, and the static
 * constructor installs the report factory that Report needs.
 */
using System;
using System.Data;
using System.Linq;
using Galnevex.Library.Data;
using Xunit;
using BD = Galnevex.BudzetDomowy.Data;
using IB = Galnevex.InwestorBudowlany.Data;

namespace Galnevex.Tests
{
    /// <summary>Programy bez okien: kalkulatory przez ValueChanged edytora, reorganizacja bazy, SQL zestawień; drzewo okna Kategorie w uruchomionym programie.</summary>
    [Collection("DataBase")]
    public class ProgramsTests
    {
        /// <summary>Wpisuje wartości pól jak okno edytora (każde przypisanie wywołuje ValueChanged)</summary>
        private static Editor Fill(Editor editor, params object[] columnValues)
        {
            editor.Open();
            // Arguments are name/value pairs read two at a time. An odd count makes the last name
            // index past the array and throws IndexOutOfRangeException.
            for (int i = 0; i < columnValues.Length; i += 2)
                editor[(string)columnValues[i]].Value = columnValues[i + 1];
            return editor;
        }

        [Fact]
        public void KalkulatorCenAndKosztyPodrozyComputeResults()
        {
            TestDataBase.Open(TestDataBase.BudzetDomowy);

            // 1500 for 3 units is 500 each, so 2 units cost 1000.
            Editor ceny = Fill(new BD.KalkulatorCen(), "CENA", "1500", "ILOSC", "3", "NOWA_ILOSC", "2");
            Assert.Equal(1000m, ceny["NOWA_CENA"].AsDecimal);
            // With ILOSC zero there is no unit price: NOWA_CENA becomes null and the assignment
            // raises no error.
            ceny["ILOSC"].Value = "0";
            Assert.True(ceny["NOWA_CENA"].IsNull);

            // SREDNIA is given with a comma and CENA with a dot, so both separators must parse:
            // 6.5 × 1200 / 100 = 78 and 78 × 6.80 = 530.4.
            Editor podroz = Fill(new BD.KosztyPodrozy(), "SREDNIA", "6,5", "ILOSC", "1200", "CENA", "6.80");
            Assert.Equal(78m, podroz["ZAPOTRZEBOWANIE"].AsDecimal);
            Assert.Equal(530.4m, podroz["KOSZT"].AsDecimal);
            podroz.Commit();
            Assert.Equal(EditorMode.Commited, podroz.EditorMode);
        }

        /// <summary>
        /// Each input runs on both programs' calculators and expects the same result. 12000 at 12%
        /// over 12 periods with RODZAJ_RAT 1 gives falling instalments of 1000 capital plus 1%
        /// interest on what remains: 1120 first, 1010 last, and 12000 plus 780 interest in total.
        /// 120000 at 6% with RODZAJ_OKRESU 2 and OKRES 10 matches 120 equal monthly instalments of
        /// 1332.25.
        /// </summary>
        [Theory]
        [InlineData(false, 1, 12, 1, "12000", "12", 1120, 1010, 12780)]
        [InlineData(true, 1, 12, 1, "12000", "12", 1120, 1010, 12780)]
        [InlineData(false, 2, 10, 2, "120000", "6", 1332.25, 1332.25, 159869.52)]
        [InlineData(true, 2, 10, 2, "120000", "6", 1332.25, 1332.25, 159869.52)]
        public void KalkulatorKredytowyComputesInstalments(bool inwestor, int rodzajOkresu, int okres, int rodzajRat, string kapital, string oprocentowanie, double pierwsza, double ostatnia, double suma)
        {
            TestDataBase.Open(inwestor ? TestDataBase.InwestorBudowlany : TestDataBase.BudzetDomowy);

            Editor editor = Fill(inwestor ? (Editor)new IB.KalkulatorKredytowy() : new BD.KalkulatorKredytowy(),
                "KAPITAL", kapital, "OPROCENTOWANIE", oprocentowanie, "RODZAJ_OKRESU", rodzajOkresu, "RODZAJ_RAT", rodzajRat, "OKRES", okres.ToString());

            // Results are compared after rounding to cents. The unrounded instalment is not
            // exactly 1332.25, since the total 159869.52 differs from 120 × 1332.25 = 159870.
            Assert.Equal((decimal)pierwsza, Math.Round(editor["RATA_POCZATKOWA"].AsDecimal, 2));
            Assert.Equal((decimal)ostatnia, Math.Round(editor["RATA_KONCOWA"].AsDecimal, 2));
            Assert.Equal((decimal)suma, Math.Round(editor["SUMA_RAT"].AsDecimal, 2));
        }

        [Fact]
        public void BudzetDomowyReorganizesNewDataBaseOnce()
        {
            // First connection of a fresh database. The reorganization must set version 11, an
            // admin with an empty password and four enabled permissions for user 1, and must log
            // that user in.
            TestDataBase.ConnectBudzetDomowy();

            Assert.Equal("11", DataBase.SimpleSelect("VAL", "_SETTING", "PATH = 'DataBase.Version'").ToString());
            DataRow admin = DataBase.TopSelect("*", "_USER", "USERNAME = 'admin'");
            Assert.Equal("", admin["PASSWORD"]);
            Assert.Equal(4L, DataFunctions.Count("_PERMISSION", "ID__USER = 1 AND ENABLED = 1"));
            Assert.True(UserContext.IsLogged && UserContext.IsInsertPermission && UserContext.IsDeletePermission);
            // These rows make the second Connect meet a database that already holds data.
            DataBase.Command("INSERT INTO ZRODLO (ID_ZRODLO, IDENTYFIKATOR, OPIS) VALUES (1, 'Praca', 'etat')");
            DataBase.Command("INSERT INTO WALUTA (ID_WALUTA, KOD) VALUES (1, 'USD')");
            DataBase.Command("UPDATE _VIEW SET HEIGHT = 1.5");

            // With no users left, a second Connect must not reorganize again: _USER stays empty,
            // nobody is logged in and the version setting is still 11.
            DataBase.Command("DELETE FROM _USER");
            new BD.BudzetDomowy().Connect();
            Assert.Equal(0L, DataFunctions.Count("_USER"));
            Assert.False(UserContext.IsLogged);
            Assert.Equal("11", Settings.ReadString("DataBase", "Version"));
        }

        [Fact]
        public void ReportsBudzetDomowySumPerCategoryInPeriod()
        {
            TestDataBase.Open(TestDataBase.BudzetDomowy);
            // Categories 2 and 4 form a chain under 1 (Dom, then Prąd, then Licznik). Expenses 4
            // (1 April) and 5 (29 February) fall outside March and must be left out, and expense 3
            // on 31 March shows that the end date is included.
            DataBase.Command(@"INSERT INTO KATEGORIA VALUES (1, 0, 'Dom', 0), (2, 1, 'Prąd', 0), (3, 0, 'Żywność', 0), (4, 2, 'Licznik', 0);
                INSERT INTO WYDATEK (ID_WYDATEK, DATA, ID_KATEGORIA, KWOTA) VALUES
                    (1, '2024-03-01', 1, 100), (2, '2024-03-15', 2, 50.5), (3, '2024-03-31', 3, 20), (4, '2024-04-01', 3, 999), (5, '2024-02-29', 1, 999), (6, '2024-03-20', 4, 7)");

            // Plain report: each category's own March sum, ordered by name.
            Assert.Equal("Dom=100|Licznik=7|Prąd=50.5|Żywność=20", Report(new BD.ReportsBudzetDomowy(), "Wydatki według kategorii"));
            // With subcategories, sums reach down the whole chain: Dom = 100 + 50.5 + 7 = 157.5
            // and Prąd = 50.5 + 7 = 57.5.
            Assert.Equal("Dom=157.5|Licznik=7|Prąd=57.5|Żywność=20", Report(new BD.ReportsBudzetDomowy(), "Wydatki według kategorii z uwzgl. podkategorii"));
        }

        [Fact]
        public void ReportsInwestorBudowlanySumPerStageInPeriod()
        {
            TestDataBase.Open(TestDataBase.InwestorBudowlany);
            // Fundamenty is a child of Stan surowy, and expense 4 (1 April) lies outside the
            // period.
            DataBase.Command(@"INSERT INTO ETAP VALUES (1, 0, 'Stan surowy', 0), (2, 1, 'Fundamenty', 0), (3, 0, 'Wykończenie', 0);
                INSERT INTO RODZAJ VALUES (1, 'Materiały'), (2, 'Robocizna');
                INSERT INTO WYDATEK (ID_WYDATEK, DATA, ID_ETAP, ID_RODZAJ, KWOTA) VALUES
                    (1, '2024-03-01', 1, 1, 1000), (2, '2024-03-15', 2, 2, 500), (3, '2024-03-31', 3, 1, 250), (4, '2024-04-01', 3, 1, 9999)");

            // Stan surowy already includes its child: 1000 + 500 = 1500.
            Assert.Equal("Fundamenty=500|Stan surowy=1500|Wykończenie=250", Report(new IB.ReportsInwestorBudowlany(), "Wydatki wg etapów"));
            // Only top-level stages are listed, each carrying its children's expenses.
            Assert.Equal("Stan surowy=1500|Wykończenie=250", Report(new IB.ReportsInwestorBudowlany(), "Wydatki wg głównych etapów"));
            // By payment type: Materiały 1000 + 250 = 1250 and Robocizna 500.
            Assert.Equal("Materiały=1250|Robocizna=500", Report(new IB.ReportsInwestorBudowlany(), "Wydatki wg rodzaju opłat"));
        }

        [Fact]
        public void ReportsFromCategoriesOrStagesOfANewDataBaseAreEmptyTables()
        {
            TestDataBase.Open(TestDataBase.BudzetDomowy);
            // With no categories or stages the reports yield no rows, so the joined string is
            // empty.
            Assert.Equal("", Report(new BD.ReportsBudzetDomowy(), "Wydatki według kategorii z uwzgl. podkategorii"));
            TestDataBase.Open(TestDataBase.InwestorBudowlany);
            IB.ReportsInwestorBudowlany reports = new IB.ReportsInwestorBudowlany();
            Assert.Equal("", Report(reports, "Procent wydatków wg głównych etapów"));
            // The empty percentage report still carries its two columns.
            Assert.Equal(2, reports.Report.DataTable.Columns.Count);
        }

        [Fact]
        public void KategorieTreeSelectsCollapsedNodeAndUpdatesNodeChosenByKeyboardOrScrolledToTop()
        {
            // The Kategorie job runs the program in its own application domain and passes results
            // back through AppDomain data: a count under collapsed and the titles of modal windows
            // under modals.
            AppDomain domain = BackupTests.Run("Kategorie", BackupTests.NewFolder());
            try
            {
                Assert.Equal(2L, domain.GetData("collapsed"));
                Assert.Contains("|Edycja: \"Kategoria 06\"|Edycja: \"Kategoria 10\"|", (string)domain.GetData("modals"));
            }
            finally
            {
                // Unloading in finally frees the domain even when an assertion fails.
                AppDomain.Unload(domain);
            }
        }

        /// <summary>Otwiera raport o tytule dla marca 2024 i zwraca jego wiersze jako "opis=wartość|..."</summary>
        private static string Report(Reports reports, string title)
        {
            // The report is picked by the index of its title in Reports.ReportsList, and the
            // period is 1 to 31 March 2024.
            reports.CurrentReportIndex = Array.IndexOf(Reports.ReportsList, title);
            reports.BeginDate = new DateTime(2024, 3, 1);
            reports.EndDate = new DateTime(2024, 3, 31);
            reports.Open();
            // Rows become description=value joined by the pipe sign. Values are formatted in the
            // invariant culture, so a decimal point is used whatever the machine's culture.
            return string.Join("|", reports.Report.DataTable.Rows.Cast<DataRow>().Select(r => r[0] + "=" + Convert.ToDecimal(r[1]).ToString(System.Globalization.CultureInfo.InvariantCulture)));
        }

        static ProgramsTests()
        {
            // Runs once before the class is first used, so every Report call here builds its
            // output with the WinForms Report.
            Reports.NewReport = () => new Galnevex.WinForms.Report();
        }
    }
}
