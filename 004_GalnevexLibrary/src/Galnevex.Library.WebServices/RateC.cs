namespace Galnevex.Library.WebServices
{
    /// <summary>
    /// Kurs kupna i sprzedaży jednej waluty z tabeli C NBP
    /// </summary>
    public class RateC
    {
        /// <summary>
        /// Nazwa waluty
        /// </summary>
        public string Currency { get; set; }

        /// <summary>
        /// Kod waluty (ISO 4217)
        /// </summary>
        public string Code { get; set; }

        /// <summary>
        /// Kurs kupna
        /// </summary>
        public decimal Bid { get; set; }

        /// <summary>
        /// Kurs sprzedaży
        /// </summary>
        public decimal Ask { get; set; }
    }
}
