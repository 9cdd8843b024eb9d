using System;
using System.IO;
using Galnevex.Library.Data;
using Xunit;

namespace Galnevex.Tests
{
    /// <summary>
    /// DataBase jest statyczna: wszystkie klasy testów, które jej używają, należą do tej kolekcji i nie biegną naraz.
    /// </summary>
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
        public const string BudzetDomowy = "002_BudzetDomowy/Galnevex.BudzetDomowy.WinForms/schema.sql";
        public const string InwestorBudowlany = "003_InwestorBudowlanyData/Galnevex.InwestorBudowlany.WinForms/schema.sql";

        /// <summary>
        /// Adres HTTP zastępczego serwera stubs/services.py, który test.sh uruchamia na wolnym porcie (GALNEVEX_HTTP)
        /// </summary>
        public static string ServicesUrl => "http://localhost:" + Environment.GetEnvironmentVariable("GALNEVEX_HTTP") + "/";

        /// <summary>
        /// Katalog z Galnevex.slnx
        /// </summary>
        public static string RootFolder
        {
            get
            {
                string folder = AppDomain.CurrentDomain.BaseDirectory;
                while (!File.Exists(Path.Combine(folder, "Galnevex.slnx")))
                    folder = Path.GetDirectoryName(folder.TrimEnd(Path.DirectorySeparatorChar));
                return folder;
            }
        }

        /// <summary>
        /// Otwiera nową bazę z Library.sql i schematu programu (BudzetDomowy / InwestorBudowlany); zwraca ścieżkę pliku.
        /// </summary>
        public static string Open(string schema)
        {
            Close();

            string folder = Path.Combine(Path.GetTempPath(), "galnevex-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            string fileName = Path.Combine(folder, "test.db");
            File.WriteAllBytes(fileName, new byte[0]);

            DataBase.DataBaseDriver = new Galnevex.WinForms.DataBaseSQLite();
            DataBase.Open(fileName);
            DataBase.Command(File.ReadAllText(Path.Combine(RootFolder, "004_GalnevexLibrary", "Library.sql")) + "\n" + File.ReadAllText(Path.Combine(RootFolder, schema)));
            DataBase.CreateDataSet();
            return fileName;
        }

        /// <summary>
        /// Nowa baza Budżetu Domowego po Main.Connect() (reorganizacja, ustawienia, logowanie)
        /// </summary>
        public static Galnevex.BudzetDomowy.Data.BudzetDomowy ConnectBudzetDomowy()
        {
            Open(BudzetDomowy);
            var main = new Galnevex.BudzetDomowy.Data.BudzetDomowy();
            main.Connect();
            return main;
        }

        /// <summary>
        /// Nowa baza Inwestora Budowlanego po Main.Connect()
        /// </summary>
        public static Galnevex.InwestorBudowlany.Data.InwestorBudowlany ConnectInwestorBudowlany()
        {
            Open(InwestorBudowlany);
            var main = new Galnevex.InwestorBudowlany.Data.InwestorBudowlany();
            main.Connect();
            return main;
        }

        /// <summary>
        /// Zamyka poprzednio otwartą bazę (zapisuje i zwalnia ustawienia)
        /// </summary>
        public static void Close()
        {
            if (DataBase.DataBaseDriver != null && DataBase.Active)
                DataBase.Close();
        }
    }
}
