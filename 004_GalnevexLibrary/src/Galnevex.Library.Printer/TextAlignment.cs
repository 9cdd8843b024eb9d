namespace Galnevex.Library.Printer
{
    /// <summary>
    /// Wyrównanie tekstu w komórce wydruku
    /// </summary>
    public enum TextAlignment
    {
        Left,
        Center,
        Right
    }
}
