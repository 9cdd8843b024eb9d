using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;

namespace Galnevex.Library.Data
{
    /// <summary>
    /// Aktualizacja programu: pobranie instalatora nowej wersji z usług producenta (w tle) i jego uruchomienie
    /// </summary>
    public static class UpdateManager
    {
        /// <summary>
        /// Określa, czy trwa pobieranie aktualizacji
        /// </summary>
        public static bool IsDownloading { get; private set; }

        /// <summary>
        /// Określa, czy aktualizacja została pobrana
        /// </summary>
        public static bool IsDownloaded { get; private set; }

        /// <summary>
        /// Plik pobranego instalatora
        /// </summary>
        private static string FileName
        {
            get { return Path.Combine(Path.GetTempPath(), Assembly.GetEntryAssembly().GetName().Name + ".Setup.exe"); }
        }

        /// <summary>
        /// Metoda rozpoczynająca w tle pobieranie instalatora nowej wersji
        /// </summary>
        public static void Download()
        {
            if (IsDownloading || IsDownloaded)
            {
                return;
            }

            IsDownloading = true;
            string url = Internet.Address + "update?program=" + Uri.EscapeDataString(Assembly.GetEntryAssembly().GetName().Name) + "&version=" + Utils.Version;

            new Thread(() =>
            {
                try
                {
                    using (Stream stream = Internet.Get(url))
                    using (FileStream fileStream = File.Create(FileName))
                    {
                        stream.CopyTo(fileStream);
                    }

                    IsDownloaded = true;
                }
                catch (Exception)
                {
                    IsDownloaded = false;
                }

                IsDownloading = false;
            }) { IsBackground = true }.Start();
        }

        /// <summary>
        /// Metoda uruchamiająca instalator pobranej aktualizacji
        /// </summary>
        /// <param name="restart">Określa, czy zamknąć program od razu (instalator uruchomi go ponownie)</param>
        public static void Install(bool restart)
        {
            Process.Start(FileName);

            if (restart)
            {
                Environment.Exit(0);
            }
        }
    }
}
