using System;
using System.Collections.Generic;

namespace Galnevex.Library.Data
{
    /// <summary>
    /// Podstawa programu: okna dostępne z paska głównego, reorganizacja bazy danych i ustawienia domyślne.
    /// Wersja struktury bazy danych jest zapisana w ustawieniu DataBase.Version.
    /// </summary>
    public class Main
    {
        private Options options;
        private Option defaultOption;
        private Type configuration;
        private int dataBaseVersion;
        private int newDataBaseVersion;

        public Main()
        {
            options = new Options();
        }

        /// <summary>
        /// Nazwa programu
        /// </summary>
        public static string Title { get; set; }

        /// <summary>
        /// Nazwa programu wyświetlana w tytule okna i w nazwach kopii danych
        /// </summary>
        public static string Subtitle { get; set; }

        /// <summary>
        /// Okna dostępne z paska głównego
        /// </summary>
        public Options Options
        {
            get { return options; }
        }

        /// <summary>
        /// Okno otwierane po uruchomieniu programu
        /// </summary>
        public Option DefaultOption
        {
            get { return defaultOption; }
        }

        /// <summary>
        /// Konfiguracja do uzupełnienia danych początkowych (tylko dla nowej bazy danych, w innym razie null)
        /// </summary>
        public Type Configuration
        {
            get { return configuration; }
        }

        /// <summary>
        /// Funkcja sprawdzająca, czy program jest zablokowany po upływie okresu próbnego
        /// </summary>
        /// <returns>Prawda, gdy program jest zablokowany</returns>
        public static bool CheckLocked()
        {
            if (License.IsLocked)
            {
                Controller.Information("Okres próbny programu dobiegł końca. Aby dalej korzystać z programu, zakup licencję.");
            }

            return License.IsLocked;
        }

        /// <summary>
        /// Metoda wywoływana po otwarciu bazy danych: reorganizacja bazy, ustawienia domyślne, logowanie i okna programu
        /// </summary>
        public void Connect()
        {
            DataBase.CreateDataSet();

            bool newDataBase = Settings.ReadString("DataBase", "Version") == "";
            dataBaseVersion = Settings.ReadInt("DataBase", "Version");
            newDataBaseVersion = dataBaseVersion;

            DataBaseReorganization();

            if (newDataBaseVersion > dataBaseVersion)
            {
                DataBase.CreateDataSet();
            }
            GridColumns.RefreshSettings();

            Settings.WriteInt("DataBase", "Version", newDataBaseVersion);
            Settings.SetDefault("Mail", "Port", 25);
            Settings.SetDefault("Printer", "FontFamily", "Arial");
            Settings.SetDefault("Printer", "FontSize", "Średnia");
            Settings.SetDefault("Printer", "FillHeaders", true);
            Settings.SetDefault("Printer", "PrintFooter", true);
            Settings.SetDefault("Program", "BackupDirectory", Utils.CurrentPath);
            Settings.SetDefault("BackupFrequency", "BackupOnClose", 1);
            Settings.SetDefault("BackupFrequency", "Copy", 30);
            SetDefaultSettings();
            Settings.Post();

            UserContext.Login();

            Create();

            if (!newDataBase)
            {
                configuration = null;
            }
        }

        /// <summary>
        /// Metoda dodająca okna programu
        /// </summary>
        protected virtual void Create()
        {
            options.Clear();
            defaultOption = null;
            configuration = null;
        }

        /// <summary>
        /// Metoda podająca kroki reorganizacji bazy danych (Reorganization)
        /// </summary>
        protected virtual void DataBaseReorganization()
        {
        }

        /// <summary>
        /// Metoda ustawiająca domyślne wartości ustawień programu
        /// </summary>
        protected virtual void SetDefaultSettings()
        {
        }

        /// <summary>
        /// Edytory nowych wpisów otwierane po uruchomieniu programu i zalogowaniu (np. zaległe wydatki stałe);
        /// kolejny edytor jest przygotowywany po zamknięciu poprzedniego
        /// </summary>
        public virtual IEnumerable<Editor> StartEditors()
        {
            yield break;
        }

        /// <summary>
        /// Metoda wykonująca krok reorganizacji bazy danych, jeżeli baza ma starszą wersję niż krok
        /// </summary>
        /// <param name="version">Wersja bazy danych, którą tworzy krok</param>
        /// <param name="sql">Polecenie SQL</param>
        public void Reorganization(int version, string sql)
        {
            if (version <= dataBaseVersion)
            {
                return;
            }

            DataBase.Command(sql);
            newDataBaseVersion = Math.Max(newDataBaseVersion, version);
        }

        /// <summary>
        /// Metoda dodająca okno do paska głównego
        /// </summary>
        /// <param name="type">Typ okna</param>
        /// <param name="caption">Napis</param>
        /// <param name="imageFileName">Ikona</param>
        /// <param name="defaultOption">Określa, czy okno otwiera się po uruchomieniu programu</param>
        public void AddWindow(Type type, string caption, string imageFileName, bool defaultOption)
        {
            Option option = AddWindow(type, caption, imageFileName, OptionActions.AllActions);

            if (defaultOption)
            {
                this.defaultOption = option;
            }
        }

        /// <summary>
        /// Metoda dodająca okno do paska głównego
        /// </summary>
        /// <param name="type">Typ okna</param>
        /// <param name="caption">Napis</param>
        /// <param name="imageFileName">Ikona</param>
        /// <param name="optionActions">Czynności dostępne w oknie</param>
        public Option AddWindow(Type type, string caption, string imageFileName, OptionActions optionActions)
        {
            Option option = new Option(type, optionActions, caption, imageFileName);
            options.Add(option);

            if (typeof(Configuration).IsAssignableFrom(type))
            {
                configuration = type;
            }

            return option;
        }

        /// <summary>
        /// Metoda dodająca do paska głównego grupę okien (AddSubWindow)
        /// </summary>
        /// <param name="caption">Napis</param>
        /// <param name="imageFileName">Ikona</param>
        public void AddWindow(string caption, string imageFileName)
        {
            options.Add(new Option(new Options(), caption, imageFileName));
        }

        /// <summary>
        /// Metoda dodająca okno do ostatniej grupy okien
        /// </summary>
        /// <param name="type">Typ okna</param>
        /// <param name="caption">Napis</param>
        /// <param name="imageFileName">Ikona</param>
        /// <param name="optionActions">Czynności dostępne w oknie</param>
        public void AddSubWindow(Type type, string caption, string imageFileName, OptionActions optionActions)
        {
            options[options.Count - 1].Options.Add(new Option(type, optionActions, caption, imageFileName));
        }
    }
}
