namespace Galnevex.Library.WebServices
{
    /// <summary>
    /// Wynik wyszukania kodu pocztowego
    /// </summary>
    public class PostCode
    {
        /// <summary>
        /// Miejscowość
        /// </summary>
        public string City { get; set; }
    }
}
