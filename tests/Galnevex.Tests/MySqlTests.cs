using System;
using System.Data;
using System.IO;
using Galnevex.Library.Data;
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
        [Fact]
        public void InsertPostUpdateSelectDeleteOnMariaDB()
        {
            TestDataBase.Close();
            DataBase.DataBaseDriver = new Galnevex.WinForms.DataBaseMySQL();
            DataBase.Open(Environment.GetEnvironmentVariable("GALNEVEX_MYSQL"));
            DataBase.Command(File.ReadAllText(Path.Combine(TestDataBase.RootFolder, "004_GalnevexLibrary", "Library.sql")) + "\n" + File.ReadAllText(Path.Combine(TestDataBase.RootFolder, TestDataBase.BudzetDomowy)));
            DataBase.CreateDataSet();
            long count = DataFunctions.Count("WYDATEK", "");

            DataBase.BeginTransaction();
            DataRow kategoria = DataBase.Insert("KATEGORIA");
            kategoria["IDENTYFIKATOR"] = "Prąd";
            DataBase.Post(kategoria);
            DataRow wydatek = DataBase.Insert("WYDATEK");
            long id = Utils.ToLong(wydatek[0]);
            Assert.True(id > 0);
            wydatek["DATA"] = "2024-03-15";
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
            DataRow sum = DataBase.TopSelect("strftime('%Y-%m', DATA) AS MIESIAC, TOTAL(KWOTA) AS SUMA", "WYDATEK", "DATA >= '2024-03-01' AND DATA <= date('now')", "", "MIESIAC");
            Assert.Equal("2024-03", sum["MIESIAC"]);
            Assert.Equal(20.25m, Utils.ToDecimal(sum["SUMA"]));

            DataBase.Delete("WYDATEK", id);
            DataBase.Delete("KATEGORIA", Utils.ToLong(kategoria[0]));
            Assert.Null(DataBase.TopSelect("*", "WYDATEK", DataFunctions.WhereIdentity("WYDATEK", id)));

            DataBase.BeginTransaction();
            DataBase.Post(DataBase.Insert("WYDATEK"));
            DataBase.Rollback();
            Assert.Equal(count, DataFunctions.Count("WYDATEK", ""));

            TestDataBase.Close();
        }
    }
}
