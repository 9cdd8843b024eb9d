/*
 * Runs the shared DataBase layer against MariaDB through the MySQL driver. Open swaps the static
 * driver and connection and builds the schema on first use. The first test then goes through
 * insert, post, update, select, delete and a rolled-back transaction, and the second through
 * failures the driver must report and a dropped connection. The driver and connection are static
 * and shared, so the tests sit in the DataBase collection and each one ends by closing the
 * connection.
 */
using System;
using System.Data;
using System.IO;
using System.Threading;
using Galnevex.Library.Data;
using MySql.Data.MySqlClient;
using Xunit;

namespace Galnevex.Tests
{
    /// <summary>
    /// Sterownik MySQL przez DataBase na serwerze MariaDB, który uruchamia test.sh (połączenie w zmiennej GALNEVEX_MYSQL),
    /// z tabelami z tego samego schematu co szablon SQLite.
    /// </summary>
    [Collection("DataBase")]
    public class MySqlTests
    {
        /// <summary>Otwiera bazę na MariaDB; tabele ze schematu tworzy tylko w pustej bazie</summary>
        private static void Open()
        {
            // Any database a previous test left open is closed first, because the driver and the
            // connection are static and shared by every test in the collection.
            TestDataBase.Close();
            DataBase.DataBaseDriver = new Galnevex.WinForms.DataBaseMySQL();
            DataBase.Open(Environment.GetEnvironmentVariable("GALNEVEX_MYSQL"));
            // DATABASE() is the schema named in the connection string, so a count of zero means a
            // fresh database. The library script and the BudzetDomowy schema are joined with a
            // newline and sent as one command, and on later runs the existing tables are reused.
            if (Utils.ToLong(DataBase.DataBaseDriver.SimpleSelect("COUNT(*)", "INFORMATION_SCHEMA.TABLES", "TABLE_SCHEMA = DATABASE()")) == 0)
                DataBase.Command(File.ReadAllText(Path.Combine(TestDataBase.RootFolder, "004_GalnevexLibrary", "Library.sql")) + "\n" + File.ReadAllText(Path.Combine(TestDataBase.RootFolder, TestDataBase.BudzetDomowy)));
            DataBase.CreateDataSet();
        }

        [Fact]
        public void InsertPostUpdateSelectDeleteOnMariaDB()
        {
            Open();
            // Row count taken before any change, so the end of the test can show that the
            // rolled-back insert left nothing behind.
            long count = DataFunctions.Count("WYDATEK", "");

            DataBase.BeginTransaction();
            DataRow kategoria = DataBase.Insert("KATEGORIA");
            kategoria["IDENTYFIKATOR"] = "Prąd";
            DataBase.Post(kategoria);
            DataRow wydatek = DataBase.Insert("WYDATEK");
            // Insert already puts the new key in column 0 before Post, so the id can be asserted
            // and used for the later Update and Delete.
            long id = Utils.ToLong(wydatek[0]);
            Assert.True(id > 0);
            wydatek["DATA"] = "2024-03-15";
            // kategoria[0] holds the key assigned by Insert and posted above, so the foreign key
            // points at an existing row.
            wydatek["ID_KATEGORIA"] = kategoria[0];
            wydatek["KWOTA"] = 12.5m;
            DataBase.Post(wydatek);
            DataBase.Commit();

            DataRow update = DataBase.Update("WYDATEK", id);
            update["KWOTA"] = 20.25m;
            DataBase.Post(update);

            DataRow row = DataBase.TopSelect("K.IDENTYFIKATOR, W.KWOTA", "WYDATEK W LEFT OUTER JOIN KATEGORIA K ON K.ID_KATEGORIA = W.ID_KATEGORIA", "W.ID_WYDATEK = " + id);
            Assert.Equal("Prąd", row["IDENTYFIKATOR"]);
            Assert.Equal(20.25m, Utils.ToDecimal(row["KWOTA"]));
            // The expression uses SQLite functions (strftime, TOTAL, date('now')). The assertions
            // below pass only if this text yields month 2024-03 and the sum 20.25, the single
            // expense grouped by MIESIAC, on MariaDB.
            DataRow sum = DataBase.TopSelect("strftime('%Y-%m', DATA) AS MIESIAC, TOTAL(KWOTA) AS SUMA", "WYDATEK", "DATA >= '2024-03-01' AND DATA <= date('now')", "", "MIESIAC");
            Assert.Equal("2024-03", sum["MIESIAC"]);
            Assert.Equal(20.25m, Utils.ToDecimal(sum["SUMA"]));

            DataBase.Delete("WYDATEK", id);
            DataBase.Delete("KATEGORIA", Utils.ToLong(kategoria[0]));
            // TopSelect returns null when no row matches, which confirms the delete.
            Assert.Null(DataBase.TopSelect("*", "WYDATEK", DataFunctions.WhereIdentity("WYDATEK", id)));

            // An insert posted inside a transaction and then rolled back must leave the count
            // equal to the one taken at the start, since the committed rows were deleted above.
            DataBase.BeginTransaction();
            DataBase.Post(DataBase.Insert("WYDATEK"));
            DataBase.Rollback();
            Assert.Equal(count, DataFunctions.Count("WYDATEK", ""));

            TestDataBase.Close();
        }

        [Fact]
        public void FailuresReportedAndConnectionRestoredOnMariaDB()
        {
            Open();
            DataRow dom = DataBase.Insert("KATEGORIA");
            dom["IDENTYFIKATOR"] = "Dom";
            DataBase.Post(dom);
            long id = Utils.ToLong(dom[0]);
            // Inserting the key that Post just used must fail on the server with a duplicate key,
            // and the error must surface as MySqlException.
            Assert.ThrowsAny<MySqlException>(() => DataBase.Command("INSERT INTO KATEGORIA (ID_KATEGORIA, IDENTYFIKATOR) VALUES (" + id + ", 'Dom')"));

            // Nowy wiersz spoza tabeli, która ma już wiersze
            DataRow ogrod = DataBase.Select("*", "KATEGORIA").NewRow();
            ogrod["IDENTYFIKATOR"] = "Ogród";
            DataBase.Post(ogrod);
            Assert.Equal(1L, DataFunctions.Count("KATEGORIA", "IDENTYFIKATOR = 'Ogród'"));

            // Wpis zmieniany w tej chwili przez drugiego użytkownika: zmiana nie jest zapisana (po 3 s czekania na blokadę)
            using (MySqlConnection other = new MySqlConnection(Environment.GetEnvironmentVariable("GALNEVEX_MYSQL")))
            {
                other.Open();
                MySqlTransaction transaction = other.BeginTransaction();
                new MySqlCommand("UPDATE KATEGORIA SET LIMIT_WYDATKOW = 1 WHERE ID_KATEGORIA = " + id, other, transaction).ExecuteNonQuery();
                DataRow update = DataBase.Update("KATEGORIA", id);
                update["IDENTYFIKATOR"] = "Dom i ogród";
                // The other connection holds a row lock from its open transaction, so this Post
                // waits out the 3 s lock timeout and fails. The row stays Modified, so its change
                // is not accepted and it can be posted again.
                Assert.ThrowsAny<MySqlException>(() => DataBase.Post(update));
                Assert.Equal(DataRowState.Modified, update.RowState);
                // Rolling back releases the lock and undoes LIMIT_WYDATKOW = 1.
                transaction.Rollback();
            }

            // Serwer zamyka bezczynne połączenie; następne dostaje te same ustawienia
            DataBase.Command("SET SESSION wait_timeout = 1");
            // 2.5 s is longer than the 1 s wait_timeout, so by then the server has dropped the
            // connection and the next statement fails.
            Thread.Sleep(2500);
            Assert.ThrowsAny<Exception>(() => DataBase.Select("SELECT 1"));
            // A 3 s lock wait timeout on the reconnected session shows that the driver applies its
            // session settings to each new connection, not only the first.
            Assert.Equal(3L, Utils.ToLong(DataBase.DataBaseDriver.SimpleSelect("@@innodb_lock_wait_timeout", "DUAL")));
            TestDataBase.Close();
        }
    }
}
