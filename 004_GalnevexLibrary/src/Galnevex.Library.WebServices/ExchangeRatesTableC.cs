using System.Collections.ObjectModel;

namespace Galnevex.Library.WebServices
{
    /// <summary>
    /// Tabela C kursów kupna i sprzedaży walut NBP z jednego dnia
    /// </summary>
    public class ExchangeRatesTableC
    {
        /// <summary>
        /// Numer tabeli kursowej
        /// </summary>
        public string no { get; set; }

        /// <summary>
        /// Kursy walut
        /// </summary>
        public Collection<RateC> rates { get; } = new Collection<RateC>();
    }
}
