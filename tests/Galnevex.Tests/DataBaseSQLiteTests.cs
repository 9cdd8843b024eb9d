/*
 * Runs the SQLite driver behind the static DataBase facade against a real database file that
 * TestDataBase opens. The first test writes rows inside and outside a transaction. It then reopens
 * the same file with a new DataBaseSQLite driver, checks that the values were kept, and deletes a
 * row. The second test shows that nested BeginTransaction calls end only at the outermost Commit
 * or Rollback. Both tests use the static DataBase state, so the "DataBase" xUnit collection keeps
 * them from running in parallel with other classes in that collection.
 */
using System.Data;
using Galnevex.Library.Data;
using Xunit;

namespace Galnevex.Tests
{
    /// <summary>Sterownik SQLite na prawdziwym pliku przez DataBase, tak jak używa go program (Editor: Insert, pola, Post, Commit).</summary>
    [Collection("DataBase")]
    public class DataBaseSQLiteTests
    {
        /// <summary>
        /// Counts KATEGORIA rows. An empty filter counts them all.
        /// </summary>
        private static long Count(string where = "")
        {
            return DataFunctions.Count("KATEGORIA", where);
        }

        [Fact]
        public void InsertPostUpdateSelectDeleteOnFile()
        {
            // The file name is kept so that the same file can be reopened after
            // TestDataBase.Close.
            string fileName = TestDataBase.Open(TestDataBase.BudzetDomowy);

            DataBase.BeginTransaction();
            // Insert returns a row that already holds its new identity in column 0, before Post.
            // The second insert must get a larger id than the first.
            DataRow dom = DataBase.Insert("KATEGORIA");
            DataRow prad = DataBase.Insert("KATEGORIA");
            long idDom = Utils.ToLong(dom[0]);
            long idPrad = Utils.ToLong(prad[0]);
            Assert.True(idDom > 0 && idPrad > idDom);
            dom["IDENTYFIKATOR"] = "Dom";
            dom["LIMIT_WYDATKOW"] = 150.5m;
            DataBase.Post(dom);
            prad["ID_KATEGORIA_ID"] = idDom;
            prad["IDENTYFIKATOR"] = "Prąd";
            DataBase.Post(prad);
            DataBase.Commit();

            DataTable settings = DataBase.Select("*", "_SETTING");
            DataRow setting = settings.NewRow();
            settings.Rows.Add(setting);
            setting["PATH"] = "Test.Klucz";
            setting["VAL"] = "wartość";
            // A row made from a selected table, not through Insert, also gets its id on Post. The
            // assert compares that id with the one stored under PATH 'Test.Klucz'.
            DataBase.Post(setting);
            Assert.Equal(Utils.ToLong(DataBase.SimpleSelect("ID__SETTING", "_SETTING", "PATH = 'Test.Klucz'")), Utils.ToLong(setting[0]));

            DataRow update = DataBase.Update("KATEGORIA", idDom);
            update["IDENTYFIKATOR"] = "Dom i ogród";
            DataBase.Post(update);

            // Reopening with a new driver shows that the values reached the file and were not only
            // kept in memory. CreateDataSet follows Open before any query.
            TestDataBase.Close();
            DataBase.DataBaseDriver = new Galnevex.WinForms.DataBaseSQLite();
            DataBase.Open(fileName);
            DataBase.CreateDataSet();

            DataRow row = DataBase.TopSelect("*", "KATEGORIA", DataFunctions.WhereIdentity("KATEGORIA", idDom));
            Assert.Equal("Dom i ogród", row["IDENTYFIKATOR"]);
            Assert.Equal(150.5m, Utils.ToDecimal(row["LIMIT_WYDATKOW"]));
            Assert.Equal("Prąd", DataBase.SimpleSelect("IDENTYFIKATOR", "KATEGORIA", DataFunctions.WhereEquals("ID_KATEGORIA_ID", idDom)));
            // ReadString("Test", "Klucz") finds the _SETTING row whose PATH is "Test.Klucz", so
            // the section and key are joined with a dot.
            Assert.Equal("wartość", Settings.ReadString("Test", "Klucz"));

            DataBase.Delete("KATEGORIA", idDom);
            // Only Prąd is left, even though it still points to the deleted Dom.
            Assert.Equal(1L, Count());
            Assert.Null(DataBase.TopSelect("*", "KATEGORIA", DataFunctions.WhereIdentity("KATEGORIA", idDom)));
        }

        [Fact]
        public void NestedTransactionsCommitOrRollbackAsOne()
        {
            TestDataBase.Open(TestDataBase.BudzetDomowy);

            DataBase.BeginTransaction();
            DataBase.BeginTransaction();
            DataBase.Command("INSERT INTO KATEGORIA (IDENTYFIKATOR) VALUES ('Wycofana')");
            // The inner Commit closes only the inner level, so the driver still reports a
            // transaction and the outer Rollback discards the insert.
            DataBase.Commit();
            Assert.True(DataBase.DataBaseDriver.IsTransaction());
            DataBase.Rollback();
            Assert.False(DataBase.DataBaseDriver.IsTransaction());
            Assert.Equal(0L, Count());

            DataBase.BeginTransaction();
            DataBase.BeginTransaction();
            DataBase.Command("INSERT INTO KATEGORIA (IDENTYFIKATOR) VALUES ('Zapisana')");
            DataBase.Commit();
            DataBase.Commit();
            // Both levels have committed, so this Rollback has nothing to undo and the row stays.
            DataBase.Rollback();
            Assert.Equal(1L, Count("IDENTYFIKATOR = 'Zapisana'"));
        }
    }
}
