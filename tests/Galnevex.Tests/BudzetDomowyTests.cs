/*
 * Each test drives the home-budget program through its own window and editor classes, as a user
 * would, and then checks grids, sums, captions and database rows. The constructor connects the
 * program before every test. The helpers create windows by their menu caption, save through the
 * editor type a view names, and delete by selecting rows. Reference data is inserted either by SQL
 * with fixed ids or through editors that return new ids. Membership of the "DataBase" xUnit
 * collection keeps these tests from running in parallel with the other tests in that collection.
 */
using System;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using Galnevex.Library.Data;
using Xunit;
using static Galnevex.Tests.TestDataBase;
using BD = Galnevex.BudzetDomowy.Data;

namespace Galnevex.Tests
{
    /// <summary>
    /// Budżet Domowy po Main.Connect(): okna Wydatki, Dochody, Kategorie, Miejsca, Źródła dochodów, Portfele z Transferami i Wydatki stałe przez klasy
    /// programu, potem reguły: saldo portfeli z transferami, limit kategorii, wydatki stałe przesuwane wg częstotliwości.
    /// </summary>
    [Collection("DataBase")]
    public class BudzetDomowyTests
    {
        /// <summary>
        /// The connected program object. Window captions are looked up in its Options, and
        /// StartEditors returns the editors for fixed expenses that are due.
        /// </summary>
        private readonly BD.BudzetDomowy main;

        /// <summary>
        /// xUnit makes a new instance for every test, so the connection is made again each time.
        /// </summary>
        public BudzetDomowyTests()
        {
            main = TestDataBase.ConnectBudzetDomowy();
        }

        /// <summary>Okno paska głównego o podanym napisie, utworzone jak przez program</summary>
        private T Window<T>(string caption) => (T)Activator.CreateInstance(main.Options.First(o => o.Caption == caption).Type);

        /// <summary>
        /// Creates the editor type the view declares and passes it to the shared Save helper, with
        /// column/value pairs given alternately. In these tests, id 0 adds a row and returns its
        /// new id, while an existing id changes that row.
        /// </summary>
        private static long Save(View view, long id, params object[] columnValues) => TestDataBase.Save((Editor)Activator.CreateInstance(view.Editor), id, columnValues);

        /// <summary>
        /// Returns what the shared helper reports as required for the view's editor. The tests
        /// compare it with a single column name.
        /// </summary>
        private static string Required(View view) => TestDataBase.Required((Editor)Activator.CreateInstance(view.Editor));

        /// <summary>Usunięcie wierszy zaznaczonych jak w oknie</summary>
        private static void Delete(Browser browser, string where)
        {
            // Selects the rows that match the filter as if they had been picked in the grid, so
            // Delete acts only on those rows.
            browser.SelectedRows = new Collection<DataRow>(browser.DataTable.Select(where));
            browser.Delete();
        }

        /// <summary>Kategorie Jedzenie (limit 500) > Pieczywo i Mieszkanie, miejsce Sklep, portfele Gotówka i Konto, źródło Praca</summary>
        private static void Slowniki()
        {
            // The ids are fixed because the tests refer to them by number. Pieczywo has a NULL
            // limit and Mieszkanie a limit of 0, and both are checked by the category-limit test.
            DataBase.Command(@"INSERT INTO KATEGORIA VALUES (1, 0, 'Jedzenie', 500), (2, 1, 'Pieczywo', NULL), (3, 0, 'Mieszkanie', 0);
                INSERT INTO MIEJSCE (ID_MIEJSCE, IDENTYFIKATOR) VALUES (1, 'Sklep'); INSERT INTO ZRODLO VALUES (1, 'Praca', 'etat');
                INSERT INTO PORTFEL (ID_PORTFEL, IDENTYFIKATOR) VALUES (1, 'Gotówka'), (2, 'Konto')");
        }

        [Fact]
        public void WydatkiAreAddedWithPurchaseItemsChangedAndDeleted()
        {
            // The amount caption shows the balance before the first expense is saved, so wallet 1
            // starts with no income.
            Slowniki();
            Browser browser = Window<Browser>("Wydatki");
            Assert.Equal("DATA", Required(browser));
            Editor editor = new BD.EditorWydatki();
            editor.Insert();
            foreach (var (column, value) in new[] { ("DATA", "2026-03-05"), ("ID_KATEGORIA", "1"), ("ID_MIEJSCE", "1"), ("ID_PORTFEL", "1"), ("OPIS", "Zakupy"), ("KWOTA", "120") })
                editor[column].Value = value;
            // The grid section that is not the attachments grid holds the purchase items. The
            // first pair sets the master identity column to the grid's FilterId, which ties the
            // item to the expense before it is committed.
            Grid items = editor.Sections.First(s => s.IsGrid && !s.Grid.Attachments).Grid;
            Save(items, 0, items.MasterTableName.Identity(), items.FilterId, "NAZWA", "Chleb", "CENA", "7.50");
            // The message is passed to the assertion, so a failed validation shows its reason.
            Assert.True(editor.Validate(out string message, out _), message);
            editor.Commit();
            // The first expense's id is kept for the preview and the later change of its amount.
            long id = editor.Id;
            editor = new BD.EditorWydatki();
            editor.Insert();
            // A new expense starts with the date, category, place and wallet of the last one. The
            // caption shows wallet 1 at 0 income − 120 spent = -120.00.
            Assert.Equal("2026-03-05|1|1|1|Kwota (dostępne: -120.00) [zł]", string.Join("|", editor["DATA"].AsString, editor["ID_KATEGORIA"].AsLong, editor["ID_MIEJSCE"].AsLong, editor["ID_PORTFEL"].AsLong, editor["KWOTA"].Caption));
            editor["ID_KATEGORIA"].Value = 3L;
            editor["KWOTA"].Value = "1000";
            editor.Commit();
            browser.Open();
            Assert.Equal("1000|120", Rows(browser, "KWOTA"));
            // 1000 + 120 = 1120.
            Assert.Equal(1120m, browser.GridSums["KWOTA"].Value);
            // Refreshing the preview for the first expense loads its purchase items into the
            // preview's first grid.
            browser.Preview.Refresh(id);
            Assert.Equal("Chleb", Rows(browser.Preview[0], "NAZWA"));
            Save(browser, id, "KWOTA", "100");
            // Deletes every row except the first expense, leaving only its changed amount of 100.
            Delete(browser, "ID_WYDATEK <> " + id);
            Assert.Equal("100", Rows(browser, "KWOTA"));
        }

        [Fact]
        public void DochodyAreAddedToWalletsAndFilteredBySourceAndWallet()
        {
            Slowniki();
            Browser browser = Window<Browser>("Dochody");
            // Here the income source is required, not the date.
            Assert.Equal("ID_ZRODLO", Required(browser));
            Save(browser, 0, "ID_ZRODLO", 1L, "ID_PORTFEL", 2L, "KWOTA", "3000");
            // The second income gives no date and no source, yet the saved row has today's date
            // and source 1. The assertion below checks both defaults.
            DataRow premia = DataBase.TopSelect("*", "DOCHOD", DataFunctions.WhereIdentity("DOCHOD", Save(browser, 0, "ID_PORTFEL", 1L, "KWOTA", "200", "OPIS", "Premia")));
            Assert.Equal((DateTime.Today, 1L), (DateTime.Parse(premia["DATA"].ToString()).Date, premia["ID_ZRODLO"].ToLong()));
            browser.Open();
            // 3000 + 200 = 3200.
            Assert.Equal(3200m, browser.GridSums["KWOTA"].Value);
            // Picking the Gotówka node in the right-hand tree limits the grid to wallet 1, which
            // leaves only the 200 bonus.
            browser.TreeRightTop.Select(browser.TreeRightTop.TreeElements.Where(e => e.Text == "Gotówka"));
            Assert.Equal("Premia", Rows(browser, "OPIS"));
            Assert.Equal(200m, browser.GridSums["KWOTA"].Value);
        }

        [Fact]
        public void KategorieTreeTakesSubCategoriesRenamesDeletesAndRefusesItselfAsParent()
        {
            Tree tree = Window<Tree>("Kategorie");
            long jedzenie = Save(tree, 0, "IDENTYFIKATOR", "Jedzenie", "LIMIT_WYDATKOW", "500");
            long pieczywo = Save(tree, 0, "ID_KATEGORIA_ID", jedzenie, "IDENTYFIKATOR", "Pieczywo");
            long dom = Save(tree, 0, "IDENTYFIKATOR", "Dom");
            // Saving with an existing id renames the category "Dom" to "Mieszkanie".
            Save(tree, dom, "IDENTYFIKATOR", "Mieszkanie");
            // Setting Id before Open makes this category the selected node, which is the node
            // Delete removes further down.
            tree.Id = dom;
            tree.Open();
            // Only nodes with a parent are listed. Top-level categories therefore show the root
            // "Wszystkie" as their parent.
            Assert.Equal("Wszystkie/Jedzenie|Jedzenie/Pieczywo|Wszystkie/Mieszkanie", string.Join("|", tree.TreeElements.Where(e => e.Parent != null).Select(e => e.Parent.Text + "/" + e.Text)));
            Editor editor = new BD.EditorKategorie();
            editor.Update(jedzenie);
            // The category cannot be its own parent, and it cannot take its own child as parent.
            // Each of these is refused with the same message prefix.
            foreach (long parent in new[] { jedzenie, pieczywo })
            {
                editor["ID_KATEGORIA_ID"].Value = parent;
                Assert.False(editor.AbsoluteValidation(out string message));
                Assert.StartsWith("Kategoria nie może wskazywać kategorii", message);
            }
            // Rollback drops the parent that was refused.
            editor.Rollback();
            tree.Delete();
            // Deleting the selected Mieszkanie leaves only Jedzenie and its child.
            Assert.Equal("Jedzenie|Pieczywo", string.Join("|", tree.TreeElements.Where(e => e.Parent != null).Select(e => e.Text)));
        }

        [Theory]
        [InlineData("Miejsca", "ADRES")]
        [InlineData("Źródla dochodów", "OPIS")]
        public void DictionariesAreBrowsedAddedChangedDeleted(string caption, string column)
        {
            Browser browser = Window<Browser>(caption);
            Assert.Equal("IDENTYFIKATOR", Required(browser));
            long id = Save(browser, 0, "IDENTYFIKATOR", "Pierwszy", column, "opis");
            Save(browser, 0, "IDENTYFIKATOR", "Drugi", column, "opis");
            // Only the name is passed, so this renames the first row. The other column keeps the
            // value "opis".
            Save(browser, id, "IDENTYFIKATOR", "Zmieniony");
            browser.Open();
            Assert.Equal("Drugi|Zmieniony", Rows(browser, "IDENTYFIKATOR"));
            // The key column name is built as "ID_" plus the browser's table name.
            Delete(browser, "ID_" + browser.TableName + " = " + id);
            Assert.Equal("Drugi", Rows(browser, "IDENTYFIKATOR"));
        }

        [Fact]
        public void PortfeleAreEditedAndOpenTransfersWithTheirTypes()
        {
            Browser browser = Window<Browser>("Portfele");
            Assert.Equal("IDENTYFIKATOR", Required(browser));
            long gotowka = Save(browser, 0, "IDENTYFIKATOR", "Gotówka");
            long konto = Save(browser, 0, "IDENTYFIKATOR", "Konto", "OPIS", "ROR");
            // The transfer window opens from an option of the wallet window, and the transfer
            // types window from an option of the transfer window.
            Option option = browser.Options.Cast<Option>().Single(o => o.Caption == "Transfery");
            Browser transfery = (Browser)Activator.CreateInstance(option.Type);
            Browser rodzaje = (Browser)Activator.CreateInstance(transfery.Options.Cast<Option>().Single(o => o.Caption == "Rodzaje transferów").Type);
            long przelew = Save(rodzaje, 0, "IDENTYFIKATOR", "Przelew");
            Save(transfery, 0, "ID_TRANSFER_RODZAJ", przelew, "ID_PORTFEL_ZRODLOWY", konto, "ID_PORTFEL_DOCELOWY", gotowka, "KWOTA", "500");
            transfery.Open();
            // The transfer grid shows the type name and the wallet names in place of their ids.
            Assert.Equal("Przelew|Konto|Gotówka|500", string.Join("|", new[] { "TRANSFER_RODZAJ_IDENTYFIKATOR", "PORTFEL_ZRODLOWY", "PORTFEL_DOCELOWY", "KWOTA" }.Select(c => transfery.DataTable.Rows[0][c])));
            browser.Open();
            Delete(browser, "ID_PORTFEL = " + gotowka);
            Assert.Equal("Konto", Rows(browser, "IDENTYFIKATOR"));
        }

        [Fact]
        public void MiejsceTakesTheTownOfItsPostCodeAndPortfelTheBankOfItsAccountWhenKnown()
        {
            // Points the web-service client at the test services address so that lookups by post
            // code and account number are answered.
            Settings.WriteString("WebServices", "Url", TestDataBase.ServicesUrl);
            Browser miejsca = Window<Browser>("Miejsca"), portfele = Window<Browser>("Portfele");
            // The inner Save creates the place with one code, and the outer Save changes the code
            // on the same id. The expected text keeps the town filled on creation after the code
            // changes, and the same holds for the wallet's bank.
            Save(miejsca, Save(miejsca, 0, "IDENTYFIKATOR", "Sklep", "KOD", "30-001"), "KOD", "99-999");
            Save(portfele, Save(portfele, 0, "IDENTYFIKATOR", "Konto", "KONTO", "PL61 1090 1014 0000 0712 1981 2874"), "KONTO", "PL61 9999 1014 0000 0712 1981 2874");
            miejsca.Open();
            portfele.Open();
            Assert.Equal("99-999 Kraków|PL61 9999 1014 0000 0712 1981 2874 Santander Bank Polska",
                Rows(miejsca, "KOD") + " " + Rows(miejsca, "MIEJSCOWOSC") + "|" + Rows(portfele, "KONTO") + " " + Rows(portfele, "BANK"));
        }

        [Fact]
        public void WydatkiStaleDueAtStartOpenTheExpenseEditorFilledFromThem()
        {
            Slowniki();
            Browser browser = Window<Browser>("Wydatki stałe");
            Assert.Equal("DATA", Required(browser));
            // The payment fell due three days ago and repeats weekly.
            string due = DateTime.Today.AddDays(-3).ToString("yyyy-MM-dd");
            long id = Save(browser, 0, "DATA", due, "CZESTOTLIWOSC", BD.DataListWydatkiStaleCzestotliwosc.Tydzien,
                "ID_KATEGORIA", 3L, "ID_MIEJSCE", 1L, "ID_PORTFEL", 2L, "OPIS", "Sprzątanie", "KWOTA", "80");
            // The changed amount of 85 is the one the started expense must carry.
            Save(browser, id, "KWOTA", "85");
            // Each editor from StartEditors is filled from one due payment. Insert and Commit save
            // it as an expense whose ID_STALE points back to the fixed expense.
            Assert.Equal(new[] { due + "|3|1|2|Sprzątanie|85.00|" + id }, main.StartEditors().Select(editor =>
            {
                editor.Insert();
                editor.Commit();
                return string.Join("|", new[] { "DATA", "ID_KATEGORIA", "ID_MIEJSCE", "ID_PORTFEL", "OPIS", "KWOTA" }.Select(c => editor[c].AsString))
                    + "|" + DataBase.SimpleSelect("ID_STALE", "WYDATEK", DataFunctions.WhereIdentity("WYDATEK", editor.Id));
            }).ToArray());
            browser.Open();
            // The due date moves by one week: today − 3 + 7 = today + 4.
            Assert.Equal(DateTime.Today.AddDays(4).ToString("yyyy-MM-dd"), Rows(browser, "DATA"));
        }

        [Fact]
        public void WalletBalanceCountsIncomeExpensesAndTransfersBothWays()
        {
            Slowniki();
            DataBase.Command(@"INSERT INTO DOCHOD (ID_DOCHOD, ID_PORTFEL, KWOTA) VALUES (1, 2, 3000), (2, 1, 200);
                INSERT INTO WYDATEK (ID_WYDATEK, ID_PORTFEL, KWOTA) VALUES (1, 1, 120), (2, 2, 1000);
                INSERT INTO TRANSFER (ID_TRANSFER, ID_PORTFEL_ZRODLOWY, ID_PORTFEL_DOCELOWY, KWOTA) VALUES (1, 2, 1, 500), (2, 1, 2, 30)");
            Browser browser = Window<Browser>("Portfele");
            browser.Open();
            // Wallet 1: expenses 120 + 30 sent = 150, income 200 + 500 received = 700, available
            // 700 − 150 = 550. Wallet 2: 1000 + 500 = 1500, 3000 + 30 = 3030, available 1530.
            Assert.Equal("Gotówka 150|700|550, Konto 1500|3030|1530", string.Join(", ", browser.DataTable.Rows.Cast<DataRow>().OrderBy(r => r["IDENTYFIKATOR"])
                .Select(r => r["IDENTYFIKATOR"] + " " + string.Join("|", new[] { "WYDATKI", "DOCHODY", "DOSTEPNE" }.Select(c => Convert.ToDecimal(r[c]))))));
            Editor editor = new BD.EditorWydatki();
            editor.Insert();
            editor["ID_PORTFEL"].Value = 2L;
            Assert.Equal("Kwota (dostępne: 1530.00) [zł]", editor["KWOTA"].Caption);
            editor["ID_PORTFEL"].Clear();
            // With no wallet chosen, the caption sums every wallet: 550 + 1530 = 2080.
            Assert.Equal("Kwota (dostępne: 2080.00) [zł]", editor["KWOTA"].Caption);
            editor.Rollback();
        }

        [Fact]
        public void CategoryLimitAsksOnlyAboveTheChosenCategoryOwnLimit()
        {
            Slowniki();
            Editor editor = new BD.EditorWydatki();
            editor.Insert();
            // Each case is category and amount. 500 equals Jedzenie's limit, and only 500.01 goes
            // above it. Pieczywo has no limit of its own, although its parent does. Mieszkanie's
            // limit is 0, and category 99 does not exist. None of these three asks.
            var answers = new[] { (1L, "500"), (1L, "500.01"), (2L, "9999"), (3L, "9999"), (99L, "9999") }.Select(c =>
            {
                editor["ID_KATEGORIA"].Value = c.Item1;
                editor["KWOTA"].Value = c.Item2;
                return editor.ConditionalValidation(out string message) ? "" : message;
            });
            Assert.Equal(new[] { "", "Ustalony limit wydatków w kategori \"Jedzenie\" to 500 zł. Czy mimo to chcesz zapisać wydatek?", "", "", "" }, answers);
            // Select is lazy, so the answers are only worked out while Assert.Equal enumerates
            // them. Rollback must therefore come after the assertion.
            editor.Rollback();
        }

        [Fact]
        public void CancelledCategoryEditsInsideANewExpenseLeaveCategoriesAsTheyWere()
        {
            Slowniki();
            Editor wydatek = new BD.EditorWydatki();
            wydatek.Insert();
            // The category field's dictionary window gives the editor type used to change
            // categories from inside the expense.
            Type kategorie = ((View)Activator.CreateInstance(wydatek["ID_KATEGORIA"].Dictionary)).Editor;
            Editor zmieniana = (Editor)Activator.CreateInstance(kategorie), nowa = (Editor)Activator.CreateInstance(kategorie);
            zmieniana.Update(1);
            zmieniana.Rollback();
            nowa.Insert();
            nowa.Rollback();
            wydatek["ID_KATEGORIA"].Value = 1L;
            wydatek.Commit();
            // After both category editors are rolled back and the expense is committed, the three
            // original names are still all there is.
            Assert.Equal("Jedzenie|Mieszkanie|Pieczywo", string.Join("|", DataBase.Select("IDENTYFIKATOR", "KATEGORIA", "", "IDENTYFIKATOR").Rows.Cast<DataRow>().Select(r => r[0])));
        }

        [Fact]
        public void WydatkiStaleMoveOnByTheirFrequencyOneExpenseForEachDuePayment()
        {
            Slowniki();
            DateTime today = DateTime.Today;
            string Day(DateTime date) => date.ToString("yyyy-MM-dd");
            // Row 1 is a month overdue and row 2 eight days overdue. Row 3 is due today, row 4 is
            // inactive, and row 5 is due tomorrow.
            DataBase.Command($@"INSERT INTO STALE (ID_STALE, DATA, CZESTOTLIWOSC, ID_KATEGORIA, ID_MIEJSCE, ID_PORTFEL, KWOTA, AKTYWNY) VALUES
                (1, '{Day(today.AddMonths(-1))}', 5, 3, 1, 2, 1000, 1), (2, '{Day(today.AddDays(-8))}', 3, 1, 1, 1, 50, 1), (3, '{Day(today)}', 1, 1, 1, 1, 10, 1),
                (4, '{Day(today.AddDays(-1))}', 2, 1, 1, 1, 5, 0), (5, '{Day(today.AddDays(1))}', 9, 1, 1, 1, 99, 1)");
            foreach (Editor editor in main.StartEditors())
            {
                editor.Insert();
                editor.Commit();
            }
            // One expense is made for each due date up to today. Row 1 gives dates a month ago and
            // today, row 2 gives dates 8 days and 1 day ago, and row 3 gives today. Rows 4 and 5
            // give none.
            Assert.Equal($"1 {Day(today.AddMonths(-1))}|1 {Day(today)}|2 {Day(today.AddDays(-8))}|2 {Day(today.AddDays(-1))}|3 {Day(today)}",
                string.Join("|", DataBase.Select("ID_STALE, DATA", "WYDATEK").Rows.Cast<DataRow>().Select(r => r[0] + " " + r[1]).OrderBy(s => s)));
            // Row 1 moves on a month and row 2 moves to 6 days ahead. Row 3 keeps its date and
            // becomes inactive. Rows 4 and 5 stay as they were.
            Assert.Equal($"1 {Day(today.AddMonths(1))} 1|2 {Day(today.AddDays(6))} 1|3 {Day(today)} 0|4 {Day(today.AddDays(-1))} 0|5 {Day(today.AddDays(1))} 1",
                string.Join("|", DataBase.Select("ID_STALE, DATA, AKTYWNY", "STALE", "", "ID_STALE").Rows.Cast<DataRow>().Select(r => r[0] + " " + r[1] + " " + r[2])));
        }
    }
}
