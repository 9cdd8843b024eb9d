using System;
using System.Runtime.InteropServices;

namespace Galnevex.Library.Data
{
    /// <summary>
    /// Blokada uśpienia systemu na czas transakcji bazy danych (tylko Windows; w innych systemach bez działania)
    /// </summary>
    public static class PowerManager
    {
        private const uint ES_CONTINUOUS = 0x80000000;
        private const uint ES_SYSTEM_REQUIRED = 0x00000001;

        [DllImport("kernel32.dll")]
        private static extern uint SetThreadExecutionState(uint esFlags);

        /// <summary>
        /// Metoda blokująca uśpienie systemu
        /// </summary>
        public static void BlockSleep()
        {
            SetExecutionState(ES_CONTINUOUS | ES_SYSTEM_REQUIRED);
        }

        /// <summary>
        /// Metoda zdejmująca blokadę uśpienia systemu
        /// </summary>
        public static void UnblockSleep()
        {
            SetExecutionState(ES_CONTINUOUS);
        }

        private static void SetExecutionState(uint esFlags)
        {
            if (Environment.OSVersion.Platform == PlatformID.Win32NT)
            {
                SetThreadExecutionState(esFlags);
            }
        }
    }
}
