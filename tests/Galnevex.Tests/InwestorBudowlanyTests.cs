/*
 * Drives the construction-investor program the way its user would. The constructor connects the
 * program through TestDataBase, and Window creates a window from the caption of a main-bar option,
 * including options nested in a group. Records go in through the program's own editors with Add,
 * Save and Required. Results come back through browsers, trees and reports with Rows. Budowa seeds
 * a fixed stage tree with dictionaries and four expenses for the tests that need known numbers.
 * NIP and postal-code lookups go to the services URL that the constructor writes into Settings.
 */
using System;
using System.Collections.ObjectModel;
using System.Data;
using System.IO;
using System.Linq;
using Galnevex.Library.Data;
using Xunit;
using static Galnevex.Tests.TestDataBase;
using IB = Galnevex.InwestorBudowlany.Data;

namespace Galnevex.Tests
{
    /// <summary>
    /// Inwestor budowlany po Main.Connect(): okna paska głównego przez klasy programu, potem reguły: drzewa filtrów z ustawień,
    /// pytanie o limit etapu. NIP i kody pocztowe z stubs/services.py.
    /// </summary>
    [Collection("DataBase")]
    public class InwestorBudowlanyTests
    {
        /// <summary>
        /// The connected program object. Window reads its Options, and the configuration test
        /// creates its Configuration editor.
        /// </summary>
        private readonly IB.InwestorBudowlany main;

        public InwestorBudowlanyTests()
        {
            // xUnit builds a new instance for each test, so every test gets this report factory, a
            // new connection and the services URL setting.
            Reports.NewReport = () => new Galnevex.WinForms.Report();
            main = TestDataBase.ConnectInwestorBudowlany();
            Settings.WriteString("WebServices", "Url", TestDataBase.ServicesUrl);
        }

        /// <summary>Okno paska głównego (także z grupy "Dodatki") o podanym napisie, utworzone jak przez program</summary>
        private T Window<T>(string caption) =>
            (T)Activator.CreateInstance(main.Options.Concat(main.Options.Where(o => o.IsOptions).SelectMany(o => o.Options)).First(o => o.Caption == caption).Type);

        /// <summary>
        /// Adds a record by passing 0 as the id to Save, with column names and values in turn, and
        /// returns the id that Save gives back.
        /// </summary>
        private static long Add(Editor editor, params object[] columnValues) => Save(editor, 0, columnValues);

        /// <summary>Etapy "Stan surowy" > "Fundamenty" > "Zbrojenie" i "Wykończenie", po dwa wpisy słowników, cztery wydatki</summary>
        private static void Budowa()
        {
            // Positional VALUES follow each table's column order. Stage 1 is the parent of 2, and
            // 2 is the parent of 3. Only Fundamenty has a nonzero limit (3000), and Zbrojenie's
            // limit is NULL. Expenses 2, 3 and 4 fall in April, which the report and filter tests
            // select; expense 1 is in March.
            DataBase.Command(@"INSERT INTO ETAP VALUES (1, 0, 'Stan surowy', 0), (2, 1, 'Fundamenty', 3000), (3, 2, 'Zbrojenie', NULL), (4, 0, 'Wykończenie', 0);
                INSERT INTO RODZAJ VALUES (1, 'Materiały'), (2, 'Robocizna'); INSERT INTO PLATNOSC VALUES (1, 'Przelew'), (2, 'Gotówka');
                INSERT INTO STATUS VALUES (1, 'Zapłacony'), (2, 'Oczekuje');
                INSERT INTO DOSTAWCA_WYKONAWCA (ID_DOSTAWCA_WYKONAWCA, IDENTYFIKATOR) VALUES (1, 'Budmax'), (2, 'Murarz');
                INSERT INTO WYDATEK VALUES (1, '2024-03-05', 1, 1, 1, 1, 1, 'Cegły', 1000, 1), (2, '2024-04-06', 2, 2, 2, 2, 2, 'Wykop', 200, 0),
                    (3, '2024-04-07', 3, 1, 1, 1, 2, 'Stal', 30, 0), (4, '2024-04-08', 4, 2, 2, 2, 1, 'Malowanie', 4, 1)");
        }

        [Fact]
        public void WydatkiAreAddedChangedDeletedSummedWithAttachment()
        {
            long etap = Add(new IB.EditorEtapy(), "NAZWA", "Stan surowy");
            long dostawca = Add(new IB.EditorDostawcyWykonawcy(), "IDENTYFIKATOR", "Murarz");
            long rodzaj = Add(new IB.EditorRodzajeOplat(), "NAZWA", "Robocizna");
            long platnosc = Add(new IB.EditorFormyZaplaty(), "NAZWA", "Przelew");
            long status = Add(new IB.EditorStatusy(), "NAZWA", "Zapłacony");
            // Required names the field that stops an empty editor from saving. For expenses that
            // field is DATA.
            Assert.Equal("DATA", Required(new IB.EditorWydatki()));
            long id = Add(new IB.EditorWydatki(), "DATA", "2024-03-05", "ID_ETAP", etap, "ID_DOSTAWCA_WYKONAWCA", dostawca, "ID_RODZAJ", rodzaj,
                "ID_PLATNOSC", platnosc, "ID_STATUS", status, "KWOTA", "1500", "ROZLICZONY", true, "OPIS", "Ściany");
            Editor editor = new IB.EditorWydatki();
            editor.Insert();
            // A new expense starts with the stage, supplier, payment form, status and settled flag
            // of the previous one, but its kind of cost stays empty.
            Assert.Equal(new object[] { etap, dostawca, platnosc, status, true, "" },
                new object[] { editor["ID_ETAP"].AsLong, editor["ID_DOSTAWCA_WYKONAWCA"].AsLong, editor["ID_PLATNOSC"].AsLong, editor["ID_STATUS"].AsLong, editor["ROZLICZONY"].AsBoolean, editor["ID_RODZAJ"].AsString });
            editor["ID_RODZAJ"].Value = rodzaj;
            editor["KWOTA"].Value = "500";
            // The message is passed as the assert text, so a failure shows why validation refused.
            Assert.True(editor.Validate(out string message, out _), message);
            editor.Commit();
            Editor attachment = new EditorAttachment();
            attachment.Insert();
            attachment["ID_KEY"].Value = id;
            File.WriteAllText(Path.Combine(Path.GetTempPath(), "faktura.txt"), "Faktura 1/2024");
            attachment.LoadFromFile("DATA", Path.Combine(Path.GetTempPath(), "faktura.txt"));
            attachment.Commit();
            Browser browser = Window<Browser>("Wydatki");
            browser.Open();
            // Rows joins the column values with "|". The second expense has no OPIS, so its part
            // is empty.
            Assert.Equal("|Ściany", Rows(browser, "OPIS"));
            // 1500 + 500 = 2000.
            Assert.Equal(2000m, browser.GridSums["KWOTA"].Value);
            Grid attachments = browser.Preview[0];
            // The preview grid lists attachments for the id it is refreshed with, and the
            // attachment's ID_KEY holds the expense id.
            browser.Preview.Refresh(attachments, id);
            Assert.Equal("faktura.txt", Rows(attachments, "FILENAME"));
            editor = new IB.EditorWydatki();
            editor.Update(id);
            editor["KWOTA"].Value = "1200";
            editor.Commit();
            // Every row except the first expense is selected and deleted, so only that expense
            // remains, now at the updated 1200.
            browser.SelectedRows = new Collection<DataRow>(browser.DataTable.Select("ID_WYDATEK <> " + id));
            browser.Delete();
            Assert.Equal("Ściany", Rows(browser, "OPIS"));
            Assert.Equal(1200m, browser.GridSums["KWOTA"].Value);
        }

        [Fact]
        public void EtapyBudowyTreeNestsSubStages()
        {
            long surowy = Add(new IB.EditorEtapy(), "NAZWA", "Stan surowy", "LIMIT_WYDATKOW", "10000");
            Add(new IB.EditorEtapy(), "ID_ETAP_ID", surowy, "NAZWA", "Fundamenty");
            Add(new IB.EditorEtapy(), "NAZWA", "Wykończenie");
            Tree tree = Window<Tree>("Etapy budowy");
            tree.Open();
            // Root elements are skipped. Each other element is written with up to two ancestors,
            // so the sub-stage appears under its parent below "Wszystkie".
            Assert.Equal(new[] { "Wszystkie/Stan surowy", "Wszystkie/Stan surowy/Fundamenty", "Wszystkie/Wykończenie" },
                tree.TreeElements.Where(e => e.Parent != null).Select(e => (e.Parent.Parent != null ? e.Parent.Parent.Text + "/" : "") + e.Parent.Text + "/" + e.Text));
        }

        [Fact]
        public void LimitWydatkowEtapuTakesFractions()
        {
            // The limit is typed with a decimal comma and must be stored as 12.5.
            Add(new IB.EditorEtapy(), "NAZWA", "Stan surowy", "LIMIT_WYDATKOW", "12,5");
            Assert.Equal(12.5m, Utils.ToDecimal(DataBase.SimpleSelect("LIMIT_WYDATKOW", "ETAP")));
        }

        [Fact]
        public void DostawcaIsFilledFromNipAndPostCode()
        {
            Browser browser = Window<Browser>("Dostawcy i wykonawcy");
            // Browser.Editor holds an editor type, and a blank editor of that type reports
            // IDENTYFIKATOR as required.
            Assert.Equal("IDENTYFIKATOR", Required((Editor)Activator.CreateInstance(browser.Editor)));
            Editor editor = (Editor)Activator.CreateInstance(browser.Editor);
            editor.Insert();
            // Entering a NIP fills the eight listed fields from the web service, with
            // IDENTYFIKATOR and NAZWA getting the same name.
            editor["NIP"].Value = "6772104300";
            Assert.Equal("Dachy Kowalski s.c.|Dachy Kowalski s.c.|ul. Długa 3|30-001|Kraków|12 555 02 02|dachy@kowalski.example|www.kowalski.example",
                string.Join("|", new[] { "IDENTYFIKATOR", "NAZWA", "ADRES", "KOD", "MIEJSCOWOSC", "TELEFON", "EMAIL", "WWW" }.Select(c => editor[c].AsString)));
            // A postal code alone is enough to fill MIEJSCOWOSC.
            editor["KOD"].Value = "00-001";
            Assert.Equal("Warszawa", editor["MIEJSCOWOSC"].AsString);
            editor.Commit();
            browser.Open();
            Assert.Equal("Dachy Kowalski s.c.", Rows(browser, "IDENTYFIKATOR"));
        }

        [Theory]
        [InlineData(typeof(IB.BrowserFormyZaplaty), "ID_PLATNOSC")]
        [InlineData(typeof(IB.BrowserRodzajeOplat), "ID_RODZAJ")]
        [InlineData(typeof(IB.BrowserStatusy), "ID_STATUS")]
        public void DictionariesReachedFromTheExpenseEditor(Type browserType, string expenseColumn)
        {
            Editor wydatki = new IB.EditorWydatki();
            wydatki.Insert();
            // The field's Dictionary is the browser type opened to pick its value. Each InlineData
            // row ties an expense column to the browser expected for it.
            Browser browser = (Browser)Activator.CreateInstance(wydatki[expenseColumn].Dictionary);
            Assert.IsType(browserType, browser);
            Assert.Equal("NAZWA", Required((Editor)Activator.CreateInstance(browser.Editor)));
            Add((Editor)Activator.CreateInstance(browser.Editor), "NAZWA", "Pierwszy");
            Add((Editor)Activator.CreateInstance(browser.Editor), "NAZWA", "Drugi");
            browser.Open();
            // Both saved names come back, Drugi before Pierwszy.
            Assert.Equal("Drugi|Pierwszy", Rows(browser, "NAZWA"));
        }

        [Fact]
        public void ZestawieniaInPercentSortedByValueWithTheirOwnTitles()
        {
            Budowa();
            Reports reports = Window<Reports>("Zestawienia");
            // The list must hold 17 different report titles.
            Assert.Equal(17, Reports.ReportsList.Distinct().Count());
            reports.CurrentReportIndex = Array.IndexOf(Reports.ReportsList, "Procent wydatków wg głównych etapów");
            reports.BeginDate = new DateTime(2024, 4, 1);
            reports.EndDate = new DateTime(2024, 4, 30);
            // Sort and Direction are both set to 1. The expected result puts the larger share
            // first.
            reports.Sort = reports.Direction = 1;
            reports.Open();
            // Only expenses 2, 3 and 4 fall in the range, and 200 + 30 + 4 = 234. Fundamenty and
            // Zbrojenie count toward their main stage, so Stan surowy gets 230 / 234 ≈ 98.3% and
            // Wykończenie gets 4 / 234 ≈ 1.7%. The shares add up to 100.
            Assert.Equal("Stan surowy=98.3|Wykończenie=1.7", string.Join("|", reports.Report.DataTable.Rows.Cast<DataRow>().Select(r => r[0] + "=" + Math.Round(Convert.ToDecimal(r[1]), 1).ToString(System.Globalization.CultureInfo.InvariantCulture))));
            Assert.Equal(100m, Math.Round(reports.Sum, 2));
            Assert.Equal("%", reports.Unit);
        }

        [Fact]
        public void KonfiguracjaStoresInvestorCurrencyAndDateSuggestion()
        {
            Editor configuration = (Editor)Activator.CreateInstance(main.Configuration);
            configuration.Update(0);
            // Update(0) opens the configuration editor, which must list these six sections in this
            // order.
            Assert.Equal(new[] { "Dane inwestora", "Preferencje użytkownika", "Styl wydruków", "Poczta e-mail", "Archiwizacja", "Użytkownicy" }, configuration.Sections.Select(s => s.Caption));
            // As with suppliers, the NIP and postal code fill the investor's name, address and
            // city, and the email under Main.
            configuration["DaneFirmy.NIP"].Value = "8961500073";
            configuration["DaneFirmy.KodPocztowy"].Value = "30-001";
            configuration["Aplikacja.Waluta"].Value = "EUR";
            configuration["Wydatki.PodpowiadanieDat"].Value = IB.PodpowiadanieDat.Aktualna;
            configuration.Commit();
            Assert.Equal("Okna i Drzwi Śnieżka S.A.|pl. Solny 7|30-001|Kraków|info@sniezka.example",
                string.Join("|", Settings.ReadString("DaneFirmy", "Nazwa"), Settings.ReadString("DaneFirmy", "Adres"), Settings.ReadString("DaneFirmy", "KodPocztowy"), Settings.ReadString("DaneFirmy", "Miejscowosc"), Settings.ReadString("Main", "Email")));
            // The chosen currency appears in the caption of the amount column.
            Assert.Equal("Kwota [EUR]", new IB.BrowserWydatki()["KWOTA"].Caption);
            // A saved date is stored for new expenses, yet Aktualna makes the new expense take
            // today's date instead.
            Settings.WriteString("SaveFields.WYDATEK", "DATA", "2024-03-05");
            Editor editor = new IB.EditorWydatki();
            editor.Insert();
            Assert.Equal(DateTime.Today, DateTime.Parse(editor["DATA"].AsString).Date);
        }

        [Theory]
        [InlineData(1, typeof(TreeDate), "WYDATEK", "2024-04", "2|3|4")]
        [InlineData(2, typeof(TreeCategory), "ETAP", "Fundamenty", "2|3")]
        [InlineData(3, typeof(TreeList), "RODZAJ", "Robocizna", "2|4")]
        public void FilterTreesAreTheOnesChosenInSettings(int setting, Type treeType, string table, string element, string ids)
        {
            Budowa();
            // The same tree kind goes into all four slots, so every slot must show that kind of
            // tree over its table.
            foreach (string slot in new[] { "LeftTop", "LeftBottom", "RightTop", "RightBottom" })
                Settings.WriteInt("Wydatki", slot, setting);
            Browser browser = new IB.BrowserWydatki();
            browser.Open();
            Tree[] trees = { browser.TreeLeftTop, browser.TreeLeftBottom, browser.TreeRightTop, browser.TreeRightBottom };
            Assert.All(trees, tree => { Assert.IsType(treeType, tree); Assert.Equal(table, tree.TableName); });
            // setting % 4 picks a different slot for each case: 1, 2 and 3 give LeftBottom,
            // RightTop and RightBottom. The filter is applied there.
            Tree filter = trees[setting % 4];
            // Elements are matched by text or by id, so one lookup serves all three tree kinds.
            filter.Select(new[] { filter.TreeElements.First(e => e.Text == element || e.Id == element) });
            // The month gives expenses 2, 3 and 4. Fundamenty also takes in Zbrojenie below it,
            // giving 2 and 3. Robocizna gives 2 and 4.
            Assert.Equal(ids, Rows(browser, "ID_WYDATEK"));
        }

        [Theory]
        [InlineData("Fundamenty", "3000", true)]
        [InlineData("Fundamenty", "3000.01", false)]
        [InlineData("Zbrojenie", "99999", true)]
        [InlineData("Stan surowy", "99999", true)]
        [InlineData("Usunięty", "99999", true)]
        public void StageLimitAsksOnlyAboveTheStageOwnLimit(string etap, string kwota, bool saveWithoutQuestion)
        {
            Budowa();
            Editor editor = new IB.EditorWydatki();
            editor.Insert();
            // Usunięty is not in ETAP, so this case has no stage whose limit could apply.
            editor["ID_ETAP"].Value = DataBase.SimpleSelect("ID_ETAP", "ETAP", DataFunctions.WhereEquals("NAZWA", etap));
            editor["KWOTA"].Value = kwota;
            // A false result with a question comes only when the amount exceeds the stage's own
            // limit: 3000 passes and 3000.01 asks. Zbrojenie passes with NULL even though its
            // parent has a limit, and Stan surowy's limit of 0 asks nothing.
            Assert.Equal(saveWithoutQuestion, editor.ConditionalValidation(out string message));
            Assert.Equal(saveWithoutQuestion ? "" : "Ustalony limit wydatków dla etapu \"Fundamenty\" to 3000 zł. Czy mimo to chcesz zapisać wydatek?", message);
            // Rollback drops the unsaved insert.
            editor.Rollback();
        }
    }
}
