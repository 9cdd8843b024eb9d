using System;
using System.Collections.Generic;
using Galnevex.Library.WebServices;

namespace Galnevex.Library.Data
{
    /// <summary>
    /// Kopie danych w archiwum internetowym licencji, z przywracaniem zaznaczonej kopii.
    /// </summary>
    public class BrowserRemoteBackups : BrowserLocalBackups
    {
        /// <summary>
        /// Konstruktor
        /// </summary>
        public BrowserRemoteBackups()
        {
            Title = "Kopie danych w archiwum internetowym";
        }

        /// <summary>
        /// Przywracanie danych z kopii w archiwum, dostarczane przez interfejs; zwraca true, gdy dane przywrócono.
        /// </summary>
        public static new Func<string, bool> RestoreDelegate { get; set; }

        protected override IEnumerable<string> FileNames()
        {
            return new REST().Backups(License.Code);
        }

        protected override bool Restore(string fileName)
        {
            return RestoreDelegate(fileName);
        }
    }
}
