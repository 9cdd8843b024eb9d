using System;
using System.Data;
using System.IO;
using System.Linq;
using Galnevex.Library.Data;
using Xunit;

namespace Galnevex.Tests
{
    /// <summary>DataBase jest statyczna: wszystkie klasy testów, które jej używają, należą do tej kolekcji i nie biegną naraz.</summary>
    [CollectionDefinition("DataBase", DisableParallelization = true)]
    public class DataBaseCollection
    {
    }

    /// <summary>
    /// Świeża baza SQLite w nowym katalogu tymczasowym, ze schematu, z którego build robi szablon programu,
    /// otwarta przez DataBase tak jak w FormMain.
    /// </summary>
    public static class TestDataBase
    {
        /// <summary>
        /// Relative to RootFolder.
        /// </summary>
        public const string BudzetDomowy = "002_BudzetDomowy/Galnevex.BudzetDomowy.WinForms/schema.sql";
        public const string InwestorBudowlany = "003_InwestorBudowlanyData/Galnevex.InwestorBudowlany.WinForms/schema.sql";

        /// <summary>Adres HTTP zastępczego serwera stubs/services.py, który test.sh uruchamia na wolnym porcie (GALNEVEX_HTTP)</summary>
        public static string ServicesUrl => "http://localhost:" + Environment.GetEnvironmentVariable("GALNEVEX_HTTP") + "/";

        /// <summary>Katalog z Galnevex.slnx</summary>
        public static string RootFolder
        {
            get
            {
                string folder = AppDomain.CurrentDomain.BaseDirectory;
                // Walks up one level per step. TrimEnd is needed because BaseDirectory ends with a
                // separator, and GetDirectoryName would otherwise only strip it. If no ancestor
                // holds Galnevex.slnx, folder becomes null at the root and Path.Combine throws.
                while (!File.Exists(Path.Combine(folder, "Galnevex.slnx")))
                    folder = Path.GetDirectoryName(folder.TrimEnd(Path.DirectorySeparatorChar));
                return folder;
            }
        }

        /// <summary>Otwiera nową bazę z Library.sql i schematu programu (BudzetDomowy / InwestorBudowlany); zwraca ścieżkę pliku.</summary>
        public static string Open(string schema)
        {
            // DataBase is static, so the previous test's database is closed before the driver and
            // file change.
            Close();

            // A fresh GUID folder per call keeps tests from sharing a database file. Nothing here
            // deletes it.
            string folder = Path.Combine(Path.GetTempPath(), "galnevex-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            string fileName = Path.Combine(folder, "test.db");
            File.WriteAllBytes(fileName, new byte[0]);

            DataBase.DataBaseDriver = new Galnevex.WinForms.DataBaseSQLite();
            DataBase.Open(fileName);
            // Library.sql runs before the program schema. The newline keeps the last statement of
            // one from running into the first of the other.
            DataBase.Command(File.ReadAllText(Path.Combine(RootFolder, "004_GalnevexLibrary", "Library.sql")) + "\n" + File.ReadAllText(Path.Combine(RootFolder, schema)));
            // Built only after the tables exist.
            DataBase.CreateDataSet();
            return fileName;
        }

        /// <summary>Nowa baza Budżetu Domowego po Main.Connect() (reorganizacja, ustawienia, logowanie)</summary>
        public static Galnevex.BudzetDomowy.Data.BudzetDomowy ConnectBudzetDomowy()
        {
            Open(BudzetDomowy);
            var main = new Galnevex.BudzetDomowy.Data.BudzetDomowy();
            main.Connect();
            return main;
        }

        /// <summary>Nowa baza Inwestora Budowlanego po Main.Connect()</summary>
        public static Galnevex.InwestorBudowlany.Data.InwestorBudowlany ConnectInwestorBudowlany()
        {
            Open(InwestorBudowlany);
            var main = new Galnevex.InwestorBudowlany.Data.InwestorBudowlany();
            main.Connect();
            return main;
        }

        /// <summary>Nowy (id 0) albo zmieniony wpis w edytorze jak w oknie: wartości pól, sprawdzenie pól wymaganych, zapis; zwraca identyfikator</summary>
        public static long Save(Editor editor, long id, params object[] columnValues)
        {
            if (id == 0)
                editor.Insert();
            else
                editor.Update(id);
            // columnValues are name/value pairs, for example ("Kwota", 10m, "Opis", "x"). An odd
            // count throws on the missing value.
            for (int i = 0; i < columnValues.Length; i += 2)
                editor[(string)columnValues[i]].Value = columnValues[i + 1];
            // A failed check fails the test with the editor's message.
            Assert.True(editor.Validate(out string message, out _), message);
            editor.Commit();
            return editor.Id;
        }

        /// <summary>Pole wymagane, które zgłasza zapis pustego nowego wpisu</summary>
        public static string Required(Editor editor)
        {
            editor.Insert();
            Assert.False(editor.Validate(out _, out string column));
            // Discards the empty insert so the editor is left as it was.
            editor.Rollback();
            return column;
        }

        /// <summary>
        /// Values are sorted before joining, so the result does not depend on row order. An empty
        /// grid gives "".
        /// </summary>
        public static string Rows(Grid grid, string column) =>
            string.Join("|", grid.DataTable.Rows.Cast<DataRow>().Select(r => r[column].ToString()).OrderBy(s => s));

        /// <summary>Zamyka poprzednio otwartą bazę (zapisuje i zwalnia ustawienia)</summary>
        public static void Close()
        {
            // The first call comes before any driver is set, so the null check comes first.
            if (DataBase.DataBaseDriver != null && DataBase.Active)
                DataBase.Close();
        }
    }
}
