/*
 * Checks library parts one at a time, mostly against a fresh BudzetDomowy or InwestorBudowlany
 * database from TestDataBase that is seeded with raw SQL. The areas are JSON writing and reading,
 * the WHERE builders, editor field validation, JSONParser, browser SQL with joins and tree
 * filters, grid sums and column settings, clipboard copy of a category, and quarterly accounting
 * numbering. Small private Editor, Grid and AccountingView subclasses declare only the fields one
 * test needs. The DataBase collection keeps these tests from running in parallel with other
 * classes in that collection, which share the static DataBase state.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.IO;
using System.Linq;
using Galnevex.BudzetDomowy.Data;
using Galnevex.Library.Data;
using Mono.Data.Sqlite;
using Xunit;

namespace Galnevex.Tests
{
    /// <summary>Biblioteka: JSON, usuwanie zaznaczonych wpisów, warunki WHERE, walidacja edytora, JSONParser, SQL przeglądarki ze złączeniami i filtrami drzew.</summary>
    [Collection("DataBase")]
    public class LibraryTests
    {
        [Fact]
        public void JSONWritesEntriesWithCommasAndQuotesAndReadsThemBackAfterSaveAndLoad()
        {
            var json = new JSON();
            // Values are written in quotes with their quotes, backslashes and newlines escaped,
            // and null is written without quotes. The assert strips the whitespace that ToString
            // puts between entries.
            json.Add("nazwa", "Dom \"Pod Lipami\"");
            json.Add("opis", null);
            json.Add("adres", "ul. Polna 1\nC:\\Budowa");
            string text = json.ToString();
            Assert.Equal("{\"nazwa\": \"Dom \\\"Pod Lipami\\\"\",\"opis\": null,\"adres\": \"ul. Polna 1\\nC:\\\\Budowa\"}", string.Concat(text.Split('\r', '\n', '\t')));
            // Parsing the text and printing it again gives the same text, apart from trailing
            // whitespace.
            Assert.Equal(text, new JSON(text).ToString().TrimEnd());

            string fileName = Path.GetTempFileName();
            json.Save(fileName);
            var loaded = new JSON();
            loaded.Load(fileName);
            // Saving what was loaded must give the same file as the first save, and the indexer
            // must return the unescaped values.
            loaded.Save(fileName);
            Assert.Equal(text, File.ReadAllText(fileName));
            Assert.Equal("Dom \"Pod Lipami\"", loaded["nazwa"]);
            Assert.Equal("ul. Polna 1\nC:\\Budowa", loaded["adres"]);
            File.Delete(fileName);
        }

        [Fact]
        public void DeleteRefusedByTheDataBaseLeavesNoTransactionOpenForTheNextDelete()
        {
            string fileName = TestDataBase.Open(TestDataBase.BudzetDomowy);
            // The trigger makes SQLite abort any delete of place 1, so the first Delete fails
            // inside the database.
            DataBase.Command(@"INSERT INTO MIEJSCE (ID_MIEJSCE, IDENTYFIKATOR) VALUES (1, 'Sklep'), (2, 'Apteka');
                CREATE TRIGGER MIEJSCE_W_UZYCIU BEFORE DELETE ON MIEJSCE WHEN OLD.ID_MIEJSCE = 1 BEGIN SELECT RAISE(ABORT, 'Miejsce w użyciu'); END");
            var browser = new BrowserMiejscaWydatkow();
            browser.Open();

            browser.SelectedRows = new Collection<DataRow>(browser.DataTable.Select("ID_MIEJSCE = 1"));
            Assert.ThrowsAny<Exception>(() => browser.Delete());
            // After that failure, deleting place 2 must still work and be committed, so the failed
            // delete must leave no transaction open.
            browser.SelectedRows = new Collection<DataRow>(browser.DataTable.Select("ID_MIEJSCE = 2"));
            browser.Delete();

            // A separate connection reads the file and sees only committed data, so only Sklep is
            // left.
            using (var connection = new SqliteConnection("Data Source=" + fileName))
            using (var command = new SqliteCommand("SELECT group_concat(IDENTYFIKATOR) FROM MIEJSCE", connection))
            {
                connection.Open();
                Assert.Equal("Sklep", command.ExecuteScalar());
            }
        }

        /// <summary>
        /// Gives the ids of the KATEGORIA rows that match the filter, comma-joined in id order.
        /// </summary>
        private static string Ids(string where)
        {
            return string.Join(",", DataFunctions.StringList("ID_KATEGORIA", "KATEGORIA", where, "ID_KATEGORIA"));
        }

        [Fact]
        public void WhereBuildersSelectTheMatchingRows()
        {
            TestDataBase.Open(TestDataBase.BudzetDomowy);
            // Rows 1, 3 and 4 are top level with parent 0, and row 2 sits under 1. The limits are
            // 100, 0, 50 and 0, and row 4's name contains double quotes.
            DataBase.Command("INSERT INTO KATEGORIA VALUES (1, 0, 'Dom', 100), (2, 1, 'Prąd', 0), (3, 0, 'Żywność', 50), (4, 0, 'Auto \"VW\"', 0)");

            // Text comparison ignores case, so "dom" finds Dom. Quotes inside a value must not
            // break the SQL.
            Assert.Equal("1", Ids(DataFunctions.WhereEquals("IDENTYFIKATOR", "dom")));
            Assert.Equal("4", Ids(DataFunctions.WhereEquals("IDENTYFIKATOR", "Auto \"VW\"")));
            Assert.Equal("2", Ids(DataFunctions.WhereEquals("ID_KATEGORIA_ID", 1L)));
            // Not-equal on the parent column gives every row whose parent is not 1, which is 1, 3
            // and 4.
            Assert.Equal("1,3,4", Ids(DataFunctions.WhereNotEquals("ID_KATEGORIA_ID", 1L)));
            Assert.Equal("2,3,4", Ids(DataFunctions.WhereNotEquals("IDENTYFIKATOR", "dom")));
            Assert.Equal("3", Ids(DataFunctions.WhereIdentity("KATEGORIA", 3)));
            Assert.Equal("1,2,4", Ids(DataFunctions.WhereNotIdentity("KATEGORIA", 3)));
            // Like matches a fragment anywhere in the text, including a Polish letter or a quote.
            Assert.Equal("2,4", Ids(DataFunctions.Or(DataFunctions.Like("IDENTYFIKATOR", "rą"), DataFunctions.Like("IDENTYFIKATOR", "\"VW"))));
            Assert.Equal("3", Ids(DataFunctions.And(DataFunctions.Or(DataFunctions.WhereIdentity("KATEGORIA", 1), DataFunctions.WhereIdentity("KATEGORIA", 3)), DataFunctions.WhereEquals("LIMIT_WYDATKOW", 50L))));
            // And and Or drop empty parts. When every part is empty, no condition remains and all
            // four rows come back.
            Assert.Equal("1", Ids(DataFunctions.And("", DataFunctions.WhereEquals("LIMIT_WYDATKOW", 100L), "")));
            Assert.Equal("1,2,3,4", Ids(DataFunctions.And(DataFunctions.Or("", ""), "")));
            // In takes either a comma list or a subquery in parentheses. The subquery keeps the
            // rows with a positive limit, 1 and 3.
            Assert.Equal("1,3", Ids(DataFunctions.In("ID_KATEGORIA", "1, 3")));
            Assert.Equal("1,3", Ids(DataFunctions.In("ID_KATEGORIA", "(SELECT ID_KATEGORIA FROM KATEGORIA WHERE LIMIT_WYDATKOW > 0)")));
            Assert.Equal("2,4", Ids(DataFunctions.NotIn("ID_KATEGORIA", "1, 3")));
        }

        private class EditorKontrahent : Editor
        {
            public EditorKontrahent()
            {
                AddSection("Dane");
                // The theory rejects both an empty name and a 15-character one, which matches the
                // true and 10 here.
                AddDataField("Nazwa", "NAZWA", EditorFieldType.String, true, 10);
                // KOD must match this pattern: two digits, a dash and three digits.
                AddDataField("Kod pocztowy", "KOD", EditorFieldType.String, false, 0, @"^\d{2}-\d{3}$");
                AddDataField("NIP", "NIP", EditorFieldType.NIP);
                AddDataField("PESEL", "PESEL", EditorFieldType.PESEL);
                AddDataField("REGON", "REGON", EditorFieldType.REGON);
                AddDataField("Konto", "KONTO", EditorFieldType.IBAN);
                AddDataField("E-mail", "EMAIL", EditorFieldType.EMail);
                AddDataField("Kwota", "KWOTA", EditorFieldType.Currency);
            }
        }

        /// <summary>
        /// Each rejected NIP, PESEL, REGON and account number differs from its accepted twin only
        /// in the last digit, apart from dashes, spaces and the PL prefix. That last digit is what
        /// must be checked.
        /// </summary>
        [Theory]
        [InlineData("NAZWA", "", "NAZWA")]
        [InlineData("NAZWA", "Firma Budowlana", "NAZWA")]
        [InlineData("KOD", "00-950", "")]
        [InlineData("KOD", "00950", "KOD")]
        [InlineData("NIP", "526-104-08-28", "")]
        [InlineData("NIP", "5261040829", "NIP")]
        [InlineData("PESEL", "44051401359", "")]
        [InlineData("PESEL", "44051401358", "PESEL")]
        [InlineData("REGON", "123456785", "")]
        [InlineData("REGON", "123456786", "REGON")]
        [InlineData("KONTO", "PL61 1090 1014 0000 0712 1981 2874", "")]
        [InlineData("KONTO", "61109010140000071219812875", "KONTO")]
        [InlineData("EMAIL", "jan.kowalski@example.pl", "")]
        [InlineData("EMAIL", "jan.kowalski@example", "EMAIL")]
        [InlineData("KWOTA", "12x0", "KWOTA")]
        public void ValidateReportsTheWrongField(string columnName, string value, string wrongColumnName)
        {
            var editor = new EditorKontrahent();
            editor.Open();
            // NAZWA gets a valid value first, so only the field under test can fail. Validate
            // returns true with an empty column, or false with that field's column.
            editor["NAZWA"].Value = "Firma";
            editor[columnName].Value = value;

            string message;
            string column;
            Assert.Equal(wrongColumnName == "", editor.Validate(out message, out column));
            Assert.Equal(wrongColumnName, column);
        }

        [Fact]
        public void JSONParserReadsValuesAndArrayObjects()
        {
            var parser = new JSONParser("{\"table\":\"C\",\"no\": \"012/C/NBP/2024\",\"count\":2,\"rates\":[{\"extra\":{\"a\":1},\"currency\":\"dolar amerykański\",\"code\":\"USD\",\"bid\":3.9412,\"ask\":4.0208},{\"currency\":\"euro\",\"code\":\"EUR\",\"bid\":4.2836,\"ask\":4.3702}],\"end\":true}");

            // The indexer returns values as text, numbers included, and null for a missing key.
            Assert.Equal("012/C/NBP/2024", parser["no"]);
            Assert.Equal("2", parser["count"]);
            Assert.Null(parser["missing"]);

            var rates = new List<string>();
            // Each GetNextPart call moves to the next object of the named array and returns false
            // after the last one. The indexer then reads that object's keys, and the nested extra
            // object must not disturb them.
            while (parser.GetNextPart("rates"))
                rates.Add(parser["code"] + " " + parser["currency"] + " " + parser["bid"] + " " + parser["ask"]);
            Assert.Equal(new[] { "USD dolar amerykański 3.9412 4.0208", "EUR euro 4.2836 4.3702" }, rates);
        }

        [Fact]
        public void BrowserWydatkiJoinsDictionariesAndCombinesItsFilterTrees()
        {
            TestDataBase.Open(TestDataBase.BudzetDomowy);
            // Category 3 is a child of 2, and expense 3 has no place.
            DataBase.Command(@"INSERT INTO KATEGORIA VALUES (3, 2, 'Licznik', 0);
                INSERT INTO MIEJSCE (ID_MIEJSCE, IDENTYFIKATOR) VALUES (1, 'Sklep');
                INSERT INTO PORTFEL (ID_PORTFEL, IDENTYFIKATOR) VALUES (1, 'Gotówka');
                INSERT INTO WYDATEK (ID_WYDATEK, DATA, ID_KATEGORIA, ID_MIEJSCE, ID_PORTFEL, OPIS, KWOTA) VALUES
                    (1, '2024-01-05', 1, 1, 1, 'Farba', 100), (2, '2024-01-06', 2, 1, 1, 'Rachunek', 200),
                    (3, '2024-02-07', 3, NULL, 1, 'Odczyt', 5), (4, '2024-02-08', 4, 1, 1, 'Chleb', 4)");

            var browser = new BrowserWydatki();
            browser.Open();
            DataRow row = browser.DataTable.Select("ID_WYDATEK = 3")[0];
            // Joined dictionary columns are named TABLE_COLUMN. A missing place gives DBNull while
            // the row is still listed, so expenses without a match are kept.
            Assert.Equal("Licznik", row["KATEGORIA_IDENTYFIKATOR"]);
            Assert.Equal(System.DBNull.Value, row["MIEJSCE_IDENTYFIKATOR"]);
            Assert.Equal("Gotówka", row["PORTFEL_IDENTYFIKATOR"]);
            Assert.Equal(4, browser.DataTable.Rows.Count);

            browser.TreeLeftTop.Select(new[] { browser.TreeLeftTop.TreeElements.First(e => e.Id == "2024-02") });
            browser.TreeRightTop.Select(new[] { browser.TreeRightTop.TreeElements.First(e => e.Text == "Sklep") });
            // The month keeps expenses 3 and 4, and the place keeps 1, 2 and 4. The two tree
            // filters combine, leaving only 4.
            Assert.Equal("4", TestDataBase.Rows(browser, "ID_WYDATEK"));
        }

        private class EditorKontrahentUE : Editor
        {
            public EditorKontrahentUE()
            {
                AddSection("Dane");
                AddDataField("Prefiks kraju", "PREFIKS", EditorFieldType.PrefixUE);
            }
        }

        [Fact]
        public void EditorClearsPrefixAndAttachesFileWithoutExtension()
        {
            var editor = new EditorKontrahentUE();
            editor.Open();
            editor["PREFIKS"].Value = "de";
            // Setting null after a value makes the field null again.
            editor["PREFIKS"].Value = null;
            Assert.True(editor["PREFIKS"].IsNull);

            string fileName = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(TestDataBase.Open(TestDataBase.BudzetDomowy)), "README");
            System.IO.File.WriteAllText(fileName, "tekst");
            var attachment = new EditorAttachment();
            attachment.Insert();
            // A file with no extension keeps its bare name and an empty TYPE.
            attachment.LoadFromFile("DATA", fileName);
            attachment.Commit();
            DataRow row = DataBase.TopSelect("FILENAME, TYPE", "_ATTACHMENT");
            Assert.Equal("README", row["FILENAME"]);
            Assert.Equal("", row["TYPE"].ToString());
        }

        [Fact]
        public void DataFunctionsWriteNumbersAndDatesAlikeUnderPolishCulture()
        {
            System.Globalization.CultureInfo culture = System.Globalization.CultureInfo.CurrentCulture;
            // pl-PL writes decimals with a comma, yet the builders and Search must still give
            // values that the database and the DataTable match. The old culture is put back in
            // finally so other tests are unaffected.
            System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("pl-PL");
            try
            {
                TestDataBase.Open(TestDataBase.BudzetDomowy);
                DataBase.Command("INSERT INTO KATEGORIA VALUES (1, 0, 'Dom', 100.5), (2, 0, 'Auto', 100)");
                // The float 100.5 must match row 1, so it must not be written into the SQL as
                // 100,5.
                Assert.Equal("1", Ids(DataFunctions.WhereEquals("LIMIT_WYDATKOW", 100.5f)));

                var table = new DataTable();
                table.Columns.Add("KWOTA", typeof(decimal));
                table.Columns.Add("KURS", typeof(double));
                table.Columns.Add("DATA", typeof(System.DateTime));
                table.Rows.Add(12m, 4.0, new System.DateTime(2024, 3, 1));
                table.Rows.Add(12.5m, 4.25, new System.DateTime(2024, 3, 2));
                Assert.Same(table.Rows[1], DataFunctions.Search(table, "KWOTA", 12.5m));
                Assert.Same(table.Rows[1], DataFunctions.Search(table, "KURS", 4.25));
                Assert.Same(table.Rows[1], DataFunctions.Search(table, "DATA", new System.DateTime(2024, 3, 2)));
            }
            finally
            {
                System.Globalization.CultureInfo.CurrentCulture = culture;
            }
        }

        private class GridWydatkiEtapow : Grid
        {
            protected override void Create()
            {
                TableName = "WYDATEK";
                // A column taken from a joined table is named TABLE_COLUMN, for example
                // ETAP_NAZWA.
                AddColumn("Etap", "NAZWA", "ETAP");
                AddColumn("Rodzaj", "NAZWA", "RODZAJ");
                AddColumn("Kwota", "KWOTA", GridColumnType.Currency);
                AddSum("Suma", "KWOTA");
                // A sum with a condition adds only the rows that meet it.
                AddSum("Powyżej 100", "KWOTA", "", "KWOTA > 100");
            }
        }

        [Fact]
        public void GridHidesEmptyJoinedColumnsSumsOnTheirConditionAndSavesColumnVisibility()
        {
            TestDataBase.Open(TestDataBase.InwestorBudowlany);
            DataBase.Command(@"INSERT INTO ETAP VALUES (1, 0, 'Fundamenty', 0);
                INSERT INTO WYDATEK (ID_WYDATEK, DATA, ID_ETAP, KWOTA) VALUES (1, '2024-03-01', 1, 1000), (2, '2024-03-02', 1, 50)");

            // With HideUnusedColumns, a joined column with no values is hidden. RODZAJ_NAZWA is
            // one, since no expense has a kind.
            var grid = new GridWydatkiEtapow { HideUnusedColumns = true };
            grid.Open();
            Assert.True(grid["ETAP_NAZWA"].Visible);
            Assert.False(grid["RODZAJ_NAZWA"].Visible);
            // The total is 1000 + 50 = 1050, and only 1000 is above 100.
            Assert.Equal(1050m, grid.GridSums[0].Value);
            Assert.Equal(1000m, grid.GridSums[1].Value);

            // Settings are refreshed, saved, changed and refreshed again. A new grid that loads
            // them must then see KWOTA hidden.
            GridColumns.RefreshSettings();
            grid = new GridWydatkiEtapow();
            grid.LoadSettings();
            grid.SaveSettings();
            grid["KWOTA"].Visible = false;
            grid.SaveSettings();
            GridColumns.RefreshSettings();
            grid = new GridWydatkiEtapow();
            grid.LoadSettings();
            Assert.False(grid["KWOTA"].Visible);
        }

        [Fact]
        public void PasteOfACategoryCopiesItsExpensesWithTheirItems()
        {
            TestDataBase.Open(TestDataBase.BudzetDomowy);
            DataBase.Command(@"INSERT INTO KATEGORIA VALUES (1, 0, 'Dom', 0);
                INSERT INTO WYDATEK (ID_WYDATEK, DATA, ID_KATEGORIA, OPIS, KWOTA) VALUES (10, '2024-01-05', 1, 'Farba', 100), (11, '2024-01-06', 1, 'Pędzel', 20);
                INSERT INTO POZYCJA VALUES (20, 10, 'Biała', 60), (21, 10, 'Szara', 40), (22, 11, 'Pędzel', 20)");
            DataSet dataSet = DataBase.DataSet;
            // These relations, made without constraints, link a category to its expenses and an
            // expense to its items.
            dataSet.Relations.Add("KATEGORIA_WYDATEK", dataSet.Tables["KATEGORIA"].Columns["ID_KATEGORIA"], dataSet.Tables["WYDATEK"].Columns["ID_KATEGORIA"], false);
            dataSet.Relations.Add("WYDATEK_POZYCJA", dataSet.Tables["WYDATEK"].Columns["ID_WYDATEK"], dataSet.Tables["POZYCJA"].Columns["ID_WYDATEK"], false);

            Clipboard.Copy("KATEGORIA", 1);
            // Pasting the copied category creates a new one holding copies of both expenses and
            // their three items. Its id is used to list the item names.
            long id = Clipboard.Paste("KATEGORIA", "", 0);
            Assert.Equal("Biała|Pędzel|Szara", string.Join("|", DataFunctions.StringList("POZYCJA.NAZWA", "POZYCJA JOIN WYDATEK ON WYDATEK.ID_WYDATEK = POZYCJA.ID_WYDATEK", "ID_KATEGORIA = " + id, "POZYCJA.NAZWA")));
        }

        private class KsiegaKwartalna : AccountingView
        {
            protected override void Create()
            {
                // A quarterly view of KSIEGA that filters on DATA.
                AccountingViewPeriod = AccountingViewPeriod.Quarterly;
                TableName = "KSIEGA";
                FilterColumnName = "DATA";
                AddColumn("Data", "DATA", GridColumnType.Date);
                base.Create();
            }
        }

        private class EditorKsiegiKwartalnej : AccountingEditor
        {
            /// <summary>
            /// The table, period and columns are set in the constructor, and Create adds the
            /// required DATA field before base.Create.
            /// </summary>
            public EditorKsiegiKwartalnej()
            {
                TableName = "KSIEGA";
                AccountingViewPeriod = AccountingViewPeriod.Quarterly;
                FilterColumnName = "DATA";
                SortColumnName = "DATA";
            }

            protected override void Create()
            {
                AddSection("Dane");
                AddDataField("Data", "DATA", EditorFieldType.Date, true);
                base.Create();
            }
        }

        [Fact]
        public void QuarterlyAccountingShowsTheStoredQuarterAndNumbersItsEntries()
        {
            TestDataBase.Open(TestDataBase.BudzetDomowy);
            // One KSIEGA entry lies in the second quarter and two lie in the third.
            DataBase.Command(@"CREATE TABLE _PERIOD (ID__PERIOD INTEGER NOT NULL UNIQUE, TYPE INTEGER, YEAR INTEGER, PERIOD INTEGER, IS_CLOSE INTEGER, PRIMARY KEY(ID__PERIOD));
                CREATE TABLE KSIEGA (ID_KSIEGA INTEGER NOT NULL UNIQUE, DATA TEXT, LP INTEGER, PRIMARY KEY(ID_KSIEGA));
                INSERT INTO KSIEGA (ID_KSIEGA, DATA) VALUES (1, '2024-08-01'), (2, '2024-07-05'), (3, '2024-05-01')");
            // The data set is rebuilt after the CREATE TABLE statements.
            DataBase.CreateDataSet();
            // These settings choose the year and the third quarter for KSIEGA.
            Settings.WriteInt("KSIEGA", "Year", 2024);
            Settings.WriteInt("KSIEGA", "Month", 7);
            Settings.WriteInt("KSIEGA", "Quarter", 3);

            var view = new KsiegaKwartalna();
            view.Open();
            // Only the third-quarter entries are shown, in date order.
            Assert.Equal("2024-07-05|2024-08-01", TestDataBase.Rows(view, "DATA"));

            TestDataBase.Save(new EditorKsiegiKwartalnej(), 0, "DATA", "2024-09-10");
            // Saving a September entry numbers LP within the quarter by date as 1, 2 and 3. The
            // second-quarter entry gets no number.
            Assert.Equal("2024-05-01=|2024-07-05=1|2024-08-01=2|2024-09-10=3", Numbers());

            view.SortColumn = "DATA";
            view.SortLocked = true;
            view.Open();
            view.SelectedRows = new System.Collections.ObjectModel.Collection<DataRow>(view.DataTable.Select("DATA = '2024-07-05'"));
            // Deleting the first third-quarter entry renumbers the rest from 1.
            view.Delete();
            Assert.Equal("2024-05-01=|2024-08-01=1|2024-09-10=2", Numbers());
        }

        private static string Numbers()
        {
            // Lists each entry as DATA=LP, with an empty LP when it is null, sorted by date.
            return string.Join("|", DataBase.Select("DATA || '=' || IFNULL(LP, '')", "KSIEGA", "", "DATA").Rows.Cast<DataRow>().Select(r => r[0]));
        }
    }
}
