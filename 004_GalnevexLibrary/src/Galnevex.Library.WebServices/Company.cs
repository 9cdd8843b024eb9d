namespace Galnevex.Library.WebServices
{
    /// <summary>
    /// Dane firmy wyszukanej po numerze NIP
    /// </summary>
    public class Company
    {
        /// <summary>
        /// Nazwa firmy
        /// </summary>
        public string Nazwa { get; set; }

        /// <summary>
        /// Ulica, nr budynku, nr lokalu
        /// </summary>
        public string Adres { get; set; }

        /// <summary>
        /// Kod pocztowy
        /// </summary>
        public string KodPocztowy { get; set; }

        /// <summary>
        /// Poczta (miejscowość)
        /// </summary>
        public string Poczta { get; set; }

        /// <summary>
        /// Telefon
        /// </summary>
        public string Telefon1 { get; set; }

        /// <summary>
        /// Adres e-mail
        /// </summary>
        public string Email { get; set; }

        /// <summary>
        /// Strona www
        /// </summary>
        public string www { get; set; }
    }
}
