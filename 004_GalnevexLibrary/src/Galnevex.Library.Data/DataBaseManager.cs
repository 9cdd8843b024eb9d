/*
 * Keeps static, process-wide state about the .db files beside the running assembly: which database
 * engine to use, the list of available databases and the names used to display them.
 * DetectDataBaseEngine reads connection.xml to choose the engine and, for MySQL, the connection
 * string. CreateDataBasesList copies the template when no other database exists and fills
 * dataBaseItems. LastUsedDataBase, CurrentDataBase and DataBaseExists then search that array
 * without a null check, so CreateDataBasesList must run before them. The template is the .db file
 * named after the entry assembly, and it is left out of every count and list here.
 */
using System;
using System.IO;

namespace Galnevex.Library.Data
{
    public class DataBaseManager
    {
        public static void CreateDataBasesList(string directory = "")
        {
            // Count is zero when the folder holds no .db file besides the template; the template
            // is then copied to database.db so the list below has at least one entry.
            if (Count == 0 && File.Exists(TemplateFileName))
                CreateDataBase("database");

            string[] fileNames = Directory.GetFiles(Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location), "*.db");
            // Count is read again after any copy above, so the array is sized for the new file
            // too. The loop fills exactly that many slots because it skips the same template file
            // that Count subtracts.
            dataBaseItems = new DataBaseItem[Count];

            int i = 0;
            foreach (string fileName in fileNames)
            {
                if (fileName != TemplateFileName)
                {
                    string databaseName = Path.GetFileName(fileName);
                    // Drops the three-character ".db" extension, so "Shop.db" becomes "Shop".
                    databaseName = databaseName.Substring(0, databaseName.Length - 3);
                    // The default database gets a label built from the first singular form. With
                    // the built-in list that gives "Moja baza danych", while a first form of
                    // "profil" gets its own fixed label.
                    if (databaseName == "database")
                    {
                        if(GetSingularDataName(1, true) == "profil")
                            databaseName = "Mój profil";
                        else
                            databaseName = "Moja " + GetSingularDataName(1, true);
                    }
                    // The write time stored here is what LastUsedDataBase compares.
                    dataBaseItems[i++] = new DataBaseItem(fileName, databaseName, File.GetLastWriteTime(fileName));
                }
            }
        }

        /// <summary>
        /// Wykryj silnik bazy danych na podstawie znacznika Driver w pliku connection.xml w katalogu programu (domyślnie SQLite).
        /// </summary>
        public static void DetectDataBaseEngine()
        {
            // Resetting first means a repeat call without a config file, or with an unknown
            // Driver, falls back to SQLite instead of keeping an earlier choice.
            dataBaseEngine = DataBaseEngine.SQLite;

            string configPath = Path.Combine(Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location), "connection.xml");
            if (File.Exists(configPath))
            {
                XMLParser xmlParser = new XMLParser();
                xmlParser.Load(configPath);

                if (xmlParser.GetNextPart("ConnectionConfig"))
                {
                    // Only the MySQL case also reads ConnectionString, which SingleDataBaseName
                    // returns in place of a file path. ACE, ACE OLEDB and ODBC all map to the same
                    // engine.
                    switch (xmlParser["Driver"])
                    {
                        case "MySQL":
                            dataBaseEngine = DataBaseEngine.MySQL;
                            connectionString = xmlParser["ConnectionString"];
                            break;
                        case "ACE":
                        case "ACE OLEDB":
                            dataBaseEngine = DataBaseEngine.MicrosoftAccessDAO;
                            break;
                        case "ODBC":
                            dataBaseEngine = DataBaseEngine.MicrosoftAccessDAO;
                            break;
                    }
                }
            }
        }

        public static DataBaseEngine DataBaseEngine
        {
            get
            {
                return dataBaseEngine;
            }
        }

        /// Utwórz nową bazę danych z szablonu
        public static void CreateDataBase(string name)
        {
            // The copy lands in the template's folder as name plus ".db"; File.Copy without the
            // overwrite flag throws IOException if that file already exists.
            File.Copy(TemplateFileName, Path.Combine(Path.GetDirectoryName(TemplateFileName), name + ".db"));
        }

        public static void SetNames(
            string singulars,
            string plurals
            )
        {
            DataBaseManager.singulars = singulars;
            DataBaseManager.plurals = plurals;
        }

        public static DataBaseItem[] DataBaseItems
        {
            get
            {
                return dataBaseItems;
            }
        }

        public static DataBaseItem LastUsedDataBase
        {
            get
            {
                // Only items written after this floor date can be chosen. The strict comparison
                // keeps the first of several items with the same newest time, and null comes back
                // when the list is empty or nothing is newer.
                DateTime maxDateTime = new DateTime(2000, 1, 1);
                DataBaseItem selectedDataBaseItem = null;
                foreach(DataBaseItem dataBaseItem in dataBaseItems)
                {
                    if(dataBaseItem.DateTime > maxDateTime)
                    {
                        maxDateTime = dataBaseItem.DateTime;
                        selectedDataBaseItem = dataBaseItem;
                    }
                }

                return selectedDataBaseItem;
            }
        }


        public static DataBaseItem CurrentDataBase
        {
            get
            {
                // Matches on file name alone, ignoring folders, so a database opened from another
                // folder still matches an item with the same name.
                foreach (DataBaseItem dataBaseItem in dataBaseItems)
                    if (Path.GetFileName(dataBaseItem.FileName) == Path.GetFileName(DataBase.FileName))
                        return dataBaseItem;

                return null;
            }
        }

        public static bool DataBaseExists(string fileName)
        {
            foreach (DataBaseItem dataBaseItem in dataBaseItems)
                if (Path.GetFileName(dataBaseItem.FileName) == Path.GetFileName(fileName))
                    return true;

            return false;
        }

        /// <summary>
        /// The instance argument is a 1-based index into the comma-separated singulars. With the
        /// built-in list, instance 3 gives "Bazie danych", or "bazie danych" when toLower is set;
        /// 0, or a number above the count of forms, throws IndexOutOfRangeException.
        /// </summary>
        public static string GetSingularDataName(int instance, bool toLower)
        {
            string[] singularDataNames = singulars.Split(',');
            if(toLower)
                return singularDataNames[instance - 1].Trim().ToLower();
            else
                return singularDataNames[instance - 1].Trim();

        }

        public static string GetPluralDataName(int instance, bool toLower)
        {
            string[] pluralDataNames = plurals.Split(',');
            if (toLower)
                return pluralDataNames[instance - 1].Trim().ToLower();
            else
                return pluralDataNames[instance - 1].Trim();
        }

        /// Ilość baz danych
        public static int Count
        {
            get
            {
                // Scans the folder on every read. The template sits in the same folder with a .db
                // extension, so when it exists it is among these files and one is subtracted.
                string[] fileNames = Directory.GetFiles(Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location), "*.db");
                if (!File.Exists(TemplateFileName))
                    return fileNames.Length;
                else
                    return fileNames.Length - 1;

            }
        }


        private static DataBaseItem[] dataBaseItems;

        public static string ImageFileName
        {
            get
            {
                return imageFileName;
            }
            set
            {
                imageFileName = value;
            }
        }

        public static string TemplateFileName
        {
            get
            {
                // The template path takes the entry assembly's name, so an entry assembly named
                // App gives App.db beside the executing assembly.
                return Path.Combine(Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location), System.Reflection.Assembly.GetEntryAssembly().GetName().Name + ".db");
            }
        }

        public static string SingleDataBaseName
        {
            get
            {
                if (dataBaseEngine == DataBaseEngine.MySQL)
                    return connectionString;

                string[] fileNames = Directory.GetFiles(Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location), "*.db");

                // Returns the first non-template file in whatever order Directory.GetFiles lists
                // them, or an empty string when the template is the only .db file.
                foreach (string fileName in fileNames)
                    if (fileName != TemplateFileName)
                        return fileName;

                return "";
            }
        }

        /// <summary>
        /// Each list holds six comma-separated forms, picked by the 1-based instance argument of
        /// GetSingularDataName and GetPluralDataName; SetNames replaces both lists.
        /// </summary>
        private static string singulars = "Baza danych, Bazy danych, Bazie danych, Bazę danych, Bazą danych, Bazie danych";
        private static string plurals = "Bazy danych, Baz danych, Bazom danych, Bazy danych, Bazami danych, Bazach danych";

        private static string imageFileName = "database.png";

        private static DataBaseEngine dataBaseEngine = DataBaseEngine.SQLite;

        /// Połączenie z serwerem MySQL z pliku connection.xml
        private static string connectionString;
    }
}
