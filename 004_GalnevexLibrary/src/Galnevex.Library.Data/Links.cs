using System;
using System.Diagnostics;

namespace Galnevex.Library.Data
{
    /// <summary>
    /// Strony internetowe producenta otwierane w przeglądarce; adres strony pochodzi z ustawienia Links.Url
    /// (domyślnie strona sklepu programu), poza Windows strona jest przekazywana do xdg-open
    /// </summary>
    public static class Links
    {
        /// <summary>
        /// Metoda otwierająca stronę zakupu licencji
        /// </summary>
        public static void GoToBuyLicense()
        {
            GoTo("buy-license");
        }

        /// <summary>
        /// Metoda otwierająca stronę zakupu aktualizacji
        /// </summary>
        public static void GoToBuyUpdates()
        {
            GoTo("buy-updates");
        }

        /// <summary>
        /// Metoda otwierająca formularz zgłoszenia piractwa
        /// </summary>
        public static void GoToPiracy()
        {
            GoTo("piracy?code=" + System.Uri.EscapeDataString(License.Code));
        }

        /// <summary>
        /// Metoda otwierająca stronę z opisem zmian w nowej wersji
        /// </summary>
        public static void GoToWhatsNew()
        {
            GoTo("whats-new?version=" + Utils.Version);
        }

        public static void GoTo(string page)
        {
            string url = Settings.ReadString("Links", "Url", "http://www.sklep-programu.example").TrimEnd('/') + "/" + page;
            try
            {
                if (Environment.OSVersion.Platform == PlatformID.Win32NT)
                {
                    Process.Start(url);
                }
                else
                {
                    Process.Start(new ProcessStartInfo("xdg-open", url) { UseShellExecute = false });
                }
            }
            catch (Exception)
            {
                Controller.Error("Nie udało się otworzyć przeglądarki internetowej. Otwórz stronę " + url + " samodzielnie.");
            }
        }
    }
}
