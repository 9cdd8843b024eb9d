using System.Collections.ObjectModel;

namespace Galnevex.Library.Data
{
    /// <summary>
    /// Lista wydruków widoku (null oznacza separator).
    /// </summary>
    public class PrintItems : Collection<PrintItem>
    {
        /// <summary>
        /// Główny wydruk widoku.
        /// </summary>
        public PrintItem MainPrint { get; set; }
    }
}
