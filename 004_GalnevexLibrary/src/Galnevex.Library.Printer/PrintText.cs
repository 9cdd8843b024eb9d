using System.Drawing;

namespace Galnevex.Library.Printer
{
    /// <summary>
    /// Komórka wydruku z tekstem
    /// </summary>
    public class PrintText
    {
        private string text;
        private string fontFamily;
        private float fontSize;
        private float width;
        private float border;
        private TextAlignment textAlignment;
        private TextStyle textStyle;
        private Color fill;

        /// <summary>
        /// Konstruktor
        /// </summary>
        /// <param name="text">Tekst</param>
        /// <param name="fontFamily">Nazwa czcionki</param>
        /// <param name="fontSize">Rozmiar czcionki [pt]</param>
        /// <param name="width">Szerokość komórki [% szerokości strony bez marginesów]</param>
        /// <param name="border">Grubość obramowania [pt], 0 - bez obramowania</param>
        /// <param name="textAlignment">Wyrównanie tekstu</param>
        /// <param name="textStyle">Styl tekstu</param>
        public PrintText(string text, string fontFamily, float fontSize, float width, float border, TextAlignment textAlignment, TextStyle textStyle)
        {
            this.text = text;
            this.fontFamily = fontFamily;
            this.fontSize = fontSize;
            this.width = width;
            this.border = border;
            this.textAlignment = textAlignment;
            this.textStyle = textStyle;
            fill = Color.Empty;
        }

        internal string Text => text;

        internal string FontFamily => fontFamily;

        internal float FontSize => fontSize;

        internal float Width => width;

        internal float Border => border;

        internal TextAlignment TextAlignment => textAlignment;

        internal TextStyle TextStyle => textStyle;

        internal Color Fill { get => fill; set => fill = value; }
    }
}
