/*
 * Keeps program settings in a lazily loaded, in-memory copy of the _SETTING table, looked up by a
 * PATH of the form section.key. Typed Read methods go through Read, which treats a missing row and
 * an empty value alike and returns the caller's default. Write methods change or add rows only in
 * the cached table, and nothing reaches the database until Post or Close. Post saves the added and
 * modified rows and drops the cache, so the next access reloads it. The User variants prefix the
 * section with the operating system user name, giving each user separate values.
 */
using System;
using System.Data;
using System.Globalization;

namespace Galnevex.Library.Data
{
    /// <summary>
    /// Ustawienia programu zapisane w tabeli _SETTING: PATH ("Sekcja.Klucz") i VAL.
    /// Zmienione ustawienia trafiają do bazy danych przy Post() i Close().
    /// Ustawienia użytkownika mają sekcję poprzedzoną nazwą użytkownika systemu.
    /// </summary>
    public static class Settings
    {
        /// <summary>
        /// Null means not loaded yet. Post sets it back to null after saving.
        /// </summary>
        private static DataTable dataTable;

        private static DataTable Table
        {
            get
            {
                if (dataTable == null)
                {
                    dataTable = DataBase.Select("*", "_SETTING");
                    // The field is assigned before SetDefault runs, so the Find call inside it
                    // reuses this table instead of loading again. A missing Theme.Scale row is
                    // added here and saved by the next Post.
                    SetDefault("Theme", "Scale", 100);
                }
                return dataTable;
            }
        }

        private static DataRow Find(string section, string key)
        {
            // For example, section Mail and key Port are looked up as the PATH Mail.Port.
            return DataFunctions.Search(Table, "PATH", section + "." + key);
        }

        /// <summary>
        /// Wartość ustawienia lub null, gdy ustawienie nie ma wartości.
        /// </summary>
        private static string Read(string section, string key)
        {
            DataRow dataRow = Find(section, key);
            // A stored empty value counts as missing, so callers get their default. Writing an
            // empty string therefore resets a setting for readers.
            if (dataRow == null || dataRow["VAL"].ToString() == "")
                return null;
            return dataRow["VAL"].ToString();
        }

        private static string UserSection(string section)
        {
            // For example, section Tree read by a system user X becomes X.Tree, so user settings
            // never collide with global ones.
            return Environment.UserName + "." + section;
        }

        public static string ReadString(string section, string key, string defaultValue = "")
        {
            return Read(section, key) ?? defaultValue;
        }

        public static int ReadInt(string section, string key, int defaultValue = 0)
        {
            string value = Read(section, key);
            // The conversion runs only on a non-empty stored value. Otherwise the default is
            // returned unchanged.
            return value == null ? defaultValue : Utils.ToInt(value);
        }

        public static long ReadLong(string section, string key, long defaultValue = 0)
        {
            string value = Read(section, key);
            return value == null ? defaultValue : Utils.ToLong(value);
        }

        public static float ReadFloat(string section, string key, float defaultValue = 0)
        {
            string value = Read(section, key);
            return value == null ? defaultValue : Utils.ToFloat(value);
        }

        public static bool ReadBool(string section, string key, bool defaultValue = false)
        {
            string value = Read(section, key);
            return value == null ? defaultValue : Utils.ToBool(value);
        }

        public static DateTime ReadDate(string section, string key, DateTime defaultValue)
        {
            string value = Read(section, key);
            return value == null ? defaultValue : Utils.ToDateTime(value);
        }

        public static void WriteString(string section, string key, string value)
        {
            DataRow dataRow = Find(section, key);
            if (dataRow == null)
            {
                // A new row gets only its PATH here. If the value is empty, the comparison below
                // sees a null VAL as equal, and the row is added with no value.
                dataRow = Table.NewRow();
                dataRow["PATH"] = section + "." + key;
                Table.Rows.Add(dataRow);
            }
            // Assigning only when the text differs keeps unchanged rows out of the Modified state,
            // so Post does not resave them.
            if (dataRow["VAL"].ToString() != value)
                dataRow["VAL"] = value;
        }

        public static void WriteInt(string section, string key, int value)
        {
            WriteString(section, key, value.ToString());
        }

        public static void WriteLong(string section, string key, long value)
        {
            WriteString(section, key, value.ToString());
        }

        public static void WriteDate(string section, string key, DateTime value)
        {
            WriteString(section, key, Utils.ToDateString(value));
        }

        public static string ReadUserString(string section, string key, string defaultValue = "")
        {
            return ReadString(UserSection(section), key, defaultValue);
        }

        public static int ReadUserInt(string section, string key, int defaultValue = 0)
        {
            return ReadInt(UserSection(section), key, defaultValue);
        }

        public static bool ReadUserBool(string section, string key, bool defaultValue = false)
        {
            return ReadBool(UserSection(section), key, defaultValue);
        }

        public static void WriteUserString(string section, string key, string value)
        {
            WriteString(UserSection(section), key, value);
        }

        public static void WriteUserInt(string section, string key, int value)
        {
            WriteInt(UserSection(section), key, value);
        }

        public static void WriteUserBool(string section, string key, bool value)
        {
            // Booleans are stored as the text 1 or 0.
            WriteString(UserSection(section), key, value ? "1" : "0");
        }

        /// <summary>
        /// Zapisz wartość ustawienia, jeżeli jeszcze go nie ma.
        /// </summary>
        public static void SetDefault(string section, string key, object value)
        {
            // Only a missing row triggers the write, so an existing row with an empty value is
            // left alone. The invariant culture keeps numbers such as 1.5 written with a dot on
            // every system.
            if (Find(section, key) == null)
                WriteString(section, key, Convert.ToString(value, CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Zapisz zmienione ustawienia w bazie danych; następny odczyt pobierze je ponownie z bazy.
        /// </summary>
        public static void Post()
        {
            if (dataTable == null)
                return;
            // Only rows added or changed since loading are passed to DataBase.Post.
            foreach (DataRow dataRow in dataTable.Select("", "", DataViewRowState.Added | DataViewRowState.ModifiedCurrent))
                DataBase.Post(dataRow);
            // Dropping the cache makes the next read reload the table from the database with the
            // saved rows.
            dataTable = null;
        }

        /// <summary>
        /// Zapisz zmienione ustawienia i zwolnij je przed zamknięciem bazy danych.
        /// </summary>
        public static void Close()
        {
            // Saving is all the closing needs, because Post also drops the cached table.
            Post();
        }
    }
}
