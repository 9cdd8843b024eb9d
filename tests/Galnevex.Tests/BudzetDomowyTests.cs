using System;
using System.Data;
using System.Linq;
using Galnevex.Library.Data;
using Xunit;
using BD = Galnevex.BudzetDomowy.Data;

namespace Galnevex.Tests
{
    [Collection("DataBase")]
    public class BudzetDomowyTests
    {
        [Fact]
        public void Explore()
        {
            var main = TestDataBase.ConnectBudzetDomowy();
            DataBase.Command(@"INSERT INTO KATEGORIA VALUES (1, 0, 'Dom', 0);
                INSERT INTO STALE VALUES (1, '2026-11-15', 5, 1, 1, 1, 'Czynsz', 800, 1), (2, '2026-12-01', 3, 1, 1, 1, 'Sprzątanie', 50, 1), (3, '2026-12-05', 1, 1, 1, 1, 'Raz', 10, 1)");
            foreach (Editor e in main.StartEditors())
            {
                e.Insert();
                Console.WriteLine(e["DATA"].Value + " " + e["OPIS"].Value + " " + e["ID_STALE"].Value);
                e.Commit();
                if (DataFunctions.Count("WYDATEK") > 20) break;
            }
            foreach (DataRow r in DataBase.Select("*", "STALE").Rows) Console.WriteLine(string.Join("|", r.ItemArray));
            var t = new BD.BrowserTransfery(); t.MasterTableName = "PORTFEL"; t.FilterId = 1;
            try { t.Open(); } catch (Exception ex) { Console.WriteLine(ex.Message); }
        }
    }
}
