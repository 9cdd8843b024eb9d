namespace Galnevex.Library.WebServices
{
    /// <summary>
    /// Wynik wyszukania numeru rachunku bankowego
    /// </summary>
    public class IBAN
    {
        /// <summary>
        /// Nazwa banku
        /// </summary>
        public string Bank { get; set; }
    }
}
