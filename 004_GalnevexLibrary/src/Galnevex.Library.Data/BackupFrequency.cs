using System;

namespace Galnevex.Library.Data
{
    /// <summary>
    /// Częstotliwość archiwizacji danych. Ustawienie BackupFrequency.&lt;czynność&gt; podaje co ile dni wykonywać czynność
    /// (0 - nigdy), a BackupFrequency.&lt;czynność&gt;Date datę jej ostatniego wykonania.
    /// </summary>
    public static class BackupFrequency
    {
        /// <summary>
        /// Funkcja sprawdzająca, czy nadszedł czas wykonania czynności
        /// </summary>
        /// <param name="action">Czynność: BackupOnClose - kopia danych przy zamykaniu programu, Copy - eksport na zewnętrzny nośnik</param>
        /// <returns>Prawda, gdy czynność należy wykonać</returns>
        public static bool CheckTimeAction(string action)
        {
            int days = Settings.ReadInt("BackupFrequency", action, action == "Copy" ? 30 : 1);

            return days > 0 && DateTime.Today >= Settings.ReadDate("BackupFrequency", action + "Date", DateTime.MinValue).Date.AddDays(days);
        }

        /// <summary>
        /// Metoda zapamiętująca wykonanie czynności
        /// </summary>
        /// <param name="action">Czynność</param>
        public static void ConfirmAction(string action)
        {
            Settings.WriteDate("BackupFrequency", action + "Date", DateTime.Today);
        }
    }
}
