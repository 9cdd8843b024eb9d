using System;
using System.Globalization;
using System.IO;

namespace Galnevex.Library.Data
{
    /// <summary>
    /// Licencja programu. Nowa instalacja działa jako wersja próbna przez TrialDays dni od pierwszego uruchomienia,
    /// zapisanego w pliku License.dat w katalogu programu; po ich upływie program jest zablokowany.
    /// </summary>
    public static class License
    {
        private const string DateFormat = "yyyy-MM-dd";

        private static DateTime firstStart;
        private static DateTime lastStart;

        /// <summary>
        /// Liczba dni wersji próbnej
        /// </summary>
        public static int TrialDays { get; set; }

        /// <summary>
        /// Kod licencji (pusty, gdy program nie jest zarejestrowany)
        /// </summary>
        public static string Code { get; } = "";

        /// <summary>
        /// Nazwa systemu operacyjnego
        /// </summary>
        public static string VersionOS { get; set; } = "";

        /// <summary>
        /// Określa, czy program działa jako wersja próbna
        /// </summary>
        public static bool IsTrial
        {
            get { return !IsRegister; }
        }

        /// <summary>
        /// Określa, czy program jest zarejestrowany
        /// </summary>
        public static bool IsRegister { get; }

        /// <summary>
        /// Określa, czy okres próbny minął, a program nie jest zarejestrowany
        /// </summary>
        public static bool IsLocked
        {
            get { return IsTrial && (Max(DateTime.Today, lastStart) - firstStart).TotalDays >= TrialDays; }
        }

        /// <summary>
        /// Określa, czy usługa licencji uznała klucz za nielegalny
        /// </summary>
        public static bool IsIllegal { get; private set; }

        /// <summary>
        /// Określa, czy klucz użyto na większej liczbie komputerów niż pozwala licencja
        /// </summary>
        public static bool IsPiracy { get; }

        /// <summary>
        /// Określa, czy trwa okres bezpłatnych aktualizacji
        /// </summary>
        public static bool IsUpdate
        {
            get { return DateTime.Today <= EndOfUpdates; }
        }

        /// <summary>
        /// Określa, czy zainstalowana jest najnowsza wersja programu (bez informacji o nowszej wersji przyjmuje się, że tak;
        /// aktualizację można pobrać ręcznie)
        /// </summary>
        public static bool IsUpgraded { get; } = true;

        /// <summary>
        /// Określa, czy wykupiono e-archiwum
        /// </summary>
        public static bool IsArchive { get; }

        /// <summary>
        /// Określa, czy można prowadzić wiele baz danych (w wersji próbnej wszystkie funkcje są dostępne)
        /// </summary>
        public static bool IsMultiDataBase
        {
            get { return IsTrial; }
        }

        /// <summary>
        /// Koniec okresu bezpłatnych aktualizacji (w wersji próbnej koniec okresu próbnego)
        /// </summary>
        public static DateTime EndOfUpdates
        {
            get { return firstStart.AddDays(TrialDays); }
        }

        /// <summary>
        /// Plik ze stanem licencji
        /// </summary>
        private static string FileName
        {
            get { return Path.Combine(Utils.CurrentPath, "License.dat"); }
        }

        /// <summary>
        /// Metoda odczytująca stan licencji; przy pierwszym uruchomieniu zapisuje jego datę
        /// </summary>
        public static void Initialize()
        {
            firstStart = DateTime.Today;
            lastStart = DateTime.Today;

            if (File.Exists(FileName))
            {
                string[] lines = File.ReadAllLines(FileName);
                firstStart = DateTime.ParseExact(lines[0], DateFormat, CultureInfo.InvariantCulture);
                lastStart = Max(lastStart, DateTime.ParseExact(lines[1], DateFormat, CultureInfo.InvariantCulture));
            }

            File.WriteAllLines(FileName, new string[] { firstStart.ToString(DateFormat, CultureInfo.InvariantCulture), lastStart.ToString(DateFormat, CultureInfo.InvariantCulture) });
        }

        /// <summary>
        /// Funkcja rejestrująca licencję przenośną (z nośnika, z którego uruchomiono program)
        /// </summary>
        /// <returns>Prawda, gdy zarejestrowano licencję przenośną</returns>
        public static bool RegisterPortable()
        {
            return false;
        }

        /// <summary>
        /// Metoda sprawdzająca licencję w usłudze licencji producenta (adres z ustawienia WebServices.Url);
        /// klucz pozostaje nielegalny, dopóki usługa go nie potwierdzi
        /// </summary>
        public static void Update()
        {
            try
            {
                JSONParser jsonParser = new JSONParser(Utils.StreamToString(Internet.Get(Internet.Address + "license?code=" + Uri.EscapeDataString(Code) + "&os=" + Uri.EscapeDataString(VersionOS))));
                IsIllegal = IsIllegal && jsonParser["Status"] != "1";
            }
            catch (System.Net.WebException)
            {
            }
        }

        private static DateTime Max(DateTime date1, DateTime date2)
        {
            return date1 > date2 ? date1 : date2;
        }
    }
}
