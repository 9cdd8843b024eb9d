using System;
using System.Drawing;
using System.Drawing.Text;

namespace Galnevex.Library.Printer
{
    /// <summary>
    /// Obraz, na którym mierzy się i rysuje tekst wydruku
    /// </summary>
    public class Printer : IDisposable
    {
        private const float Padding = 0.6f; // Odstęp tekstu od krawędzi komórki [mm]

        private Graphics graphics;
        private Image image;
        private bool isOwnImage; // Obraz utworzył konstruktor Printer(width, height), więc zwalnia go Dispose
        private float scale; // Liczba pikseli obrazu na milimetr
        private float fontSize;

        /// <summary>
        /// Konstruktor obrazu pomocniczego o rozdzielczości ekranu (96 dpi)
        /// </summary>
        /// <param name="width">Szerokość [px]</param>
        /// <param name="height">Wysokość [px]</param>
        public Printer(int width, int height)
            : this(new Bitmap(width, height), width * 25.4f / 96)
        {
            // This is set after the chained constructor has run. An image passed to the internal
            // constructor belongs to the caller and is never disposed here.
            isOwnImage = true;
        }

        /// <summary>
        /// Konstruktor rysowania na obrazie strony
        /// </summary>
        /// <param name="image">Obraz strony</param>
        /// <param name="width">Szerokość strony [mm]</param>
        internal Printer(Image image, float width)
        {
            this.image = image;
            graphics = Graphics.FromImage(image);
            graphics.TextRenderingHint = TextRenderingHint.AntiAlias;
            graphics.Clear(Color.White);
            // Scale is image pixels per millimetre. For example, a 2480 px wide page with a width
            // of 210 mm gives about 11.81 px/mm.
            scale = image.Width / width;
            fontSize = 9;
        }

        /// <summary>
        /// Rozmiar czcionki [pt] dla TextWidth
        /// </summary>
        public float FontSize { get => fontSize; set => fontSize = value; }

        /// <summary>
        /// Funkcja mierząca szerokość tekstu w czcionce Arial o rozmiarze FontSize
        /// </summary>
        /// <param name="text">Tekst</param>
        /// <param name="maxWidth">Maksymalna szerokość [px], dłuższy tekst jest zawijany</param>
        /// <returns>Szerokość tekstu [px]</returns>
        public float TextWidth(string text, int maxWidth)
        {
            // Unlike TextHeight, this uses pixels for both maxWidth and the result.
            using (Font font = CreateFont("Arial", fontSize, TextStyle.Normal))
            {
                return graphics.MeasureString(text, font, maxWidth).Width;
            }
        }

        /// <summary>
        /// Funkcja mierząca wysokość komórki z zawiniętym tekstem
        /// </summary>
        /// <param name="printText">Komórka</param>
        /// <param name="width">Szerokość komórki [mm]</param>
        /// <returns>Wysokość komórki [mm]</returns>
        internal float TextHeight(PrintText printText, float width)
        {
            using (Font font = CreateFont(printText.FontFamily, printText.FontSize, printText.TextStyle))
            using (StringFormat stringFormat = CreateStringFormat(printText))
            {
                // The text is wrapped at the cell width minus the padding on both sides, converted
                // to pixels. A height of 100000 px leaves the height effectively unlimited.
                SizeF size = graphics.MeasureString(printText.Text, font, new SizeF((width - 2 * Padding) * scale, 100000), stringFormat);
                // Taking the larger value against the font line height keeps empty text one line
                // high. The result is converted back to millimetres and the padding is added
                // again, matching the inset in DrawText.
                return Math.Max(size.Height, font.GetHeight(graphics)) / scale + 2 * Padding;
            }
        }

        /// <summary>
        /// Metoda rysująca komórkę: wypełnienie, obramowanie i tekst
        /// </summary>
        /// <param name="printText">Komórka</param>
        /// <param name="left">Lewa krawędź [mm]</param>
        /// <param name="top">Górna krawędź [mm]</param>
        /// <param name="width">Szerokość [mm]</param>
        /// <param name="height">Wysokość [mm]</param>
        internal void DrawText(PrintText printText, float left, float top, float width, float height)
        {
            RectangleF rectangle = new RectangleF(left * scale, top * scale, width * scale, height * scale);

            if (!printText.Fill.IsEmpty)
            {
                using (SolidBrush brush = new SolidBrush(printText.Fill))
                {
                    graphics.FillRectangle(brush, rectangle);
                }
            }

            if (printText.Border > 0)
            {
                // The border width is converted from points to millimetres (25.4/72) and then to
                // pixels, with a minimum of 1 px so thin borders stay visible.
                using (Pen pen = new Pen(Color.Black, Math.Max(1, printText.Border * 25.4f / 72 * scale)))
                {
                    graphics.DrawRectangle(pen, rectangle.X, rectangle.Y, rectangle.Width, rectangle.Height);
                }
            }

            // The inset comes after fill and border, so these cover the whole cell while the text
            // keeps the padding used in TextHeight.
            rectangle.Inflate(-Padding * scale, -Padding * scale);
            using (Font font = CreateFont(printText.FontFamily, printText.FontSize, printText.TextStyle))
            using (StringFormat stringFormat = CreateStringFormat(printText))
            {
                graphics.DrawString(printText.Text, font, Brushes.Black, rectangle, stringFormat);
            }
        }

        /// <summary>
        /// Metoda zwalniająca powierzchnię rysowania (i obraz pomocniczy)
        /// </summary>
        public void Dispose()
        {
            graphics.Dispose();
            if (isOwnImage)
            {
                image.Dispose();
            }
        }

        private Font CreateFont(string fontFamily, float size, TextStyle textStyle)
        {
            // Points are converted to pixels in GraphicsUnit.Pixel, so size does not depend on the
            // DPI of graphics. For example, 9 pt is 3.175 mm, which is about 12 px at 3.78 px/mm.
            return new Font(fontFamily, size * 25.4f / 72 * scale, textStyle == TextStyle.Bold ? FontStyle.Bold : FontStyle.Regular, GraphicsUnit.Pixel);
        }

        private StringFormat CreateStringFormat(PrintText printText)
        {
            StringFormat stringFormat = new StringFormat();
            // Text is always centred vertically. Any alignment other than Center or Right is drawn
            // left aligned.
            stringFormat.LineAlignment = StringAlignment.Center;
            switch (printText.TextAlignment)
            {
                case TextAlignment.Center:
                    stringFormat.Alignment = StringAlignment.Center;
                    break;
                case TextAlignment.Right:
                    stringFormat.Alignment = StringAlignment.Far;
                    break;
                default:
                    stringFormat.Alignment = StringAlignment.Near;
                    break;
            }

            return stringFormat;
        }
    }
}
