namespace Galnevex.Library.Printer
{
    /// <summary>
    /// Styl tekstu w komórce wydruku
    /// </summary>
    public enum TextStyle
    {
        Normal,
        Bold
    }
}
