using System.Drawing;

namespace Galnevex.Library.Printer
{
    /// <summary>
    /// Funkcje tworzące elementy wydruku (tekst, tabele, nagłówki) w stylu z konfiguracji
    /// </summary>
    public class PrintFunctions
    {
        private PrintManager printManager;
        private string fontFamily;
        private bool fillHeaders;
        private float fontScale;

        /// <summary>
        /// Konstruktor
        /// </summary>
        /// <param name="printManager">Manager druku</param>
        public PrintFunctions(PrintManager printManager)
        {
            this.printManager = printManager;
            fontFamily = "Arial";
            fillHeaders = true;
            fontScale = 1;
        }

        /// <summary>
        /// Nazwa czcionki wydruku
        /// </summary>
        public string FontFamily
        {
            get => fontFamily;
            set
            {
                fontFamily = value;
                printManager.FontFamily = value;
            }
        }

        /// <summary>
        /// Określa, czy nagłówki tabel mają wypełnione tło
        /// </summary>
        public bool FillHeaders { get => fillHeaders; set => fillHeaders = value; }

        /// <summary>
        /// Kolor wypełnienia nagłówków tabel (pusty, gdy wypełnienie jest wyłączone)
        /// </summary>
        public Color Fill => fillHeaders ? Color.FromArgb(224, 224, 224) : Color.Empty;

        /// <summary>
        /// Metoda ustawiająca skalę czcionek według rozmiaru z konfiguracji
        /// </summary>
        /// <param name="fontSize">Rozmiar czcionki: Mała, Średnia, Wielka</param>
        public void SetFontScale(string fontSize)
        {
            switch (fontSize)
            {
                case "Mała":
                    fontScale = 0.8f;
                    break;
                case "Wielka":
                    fontScale = 1.25f;
                    break;
                default:
                    fontScale = 1;
                    break;
            }
        }

        /// <summary>
        /// Funkcja tworząca komórkę z tekstem
        /// </summary>
        /// <param name="text">Tekst</param>
        /// <param name="width">Szerokość [% szerokości strony bez marginesów]</param>
        /// <param name="border">Grubość obramowania [pt]</param>
        /// <param name="textAlignment">Wyrównanie</param>
        /// <param name="textStyle">Styl</param>
        /// <param name="fontSize">Rozmiar czcionki [pt] przed skalowaniem</param>
        public PrintText Text(string text, float width, float border, TextAlignment textAlignment, TextStyle textStyle, int fontSize)
        {
            return new PrintText(text, fontFamily, fontSize * fontScale, width, border, textAlignment, textStyle);
        }

        /// <summary>
        /// Funkcja tworząca pustą tabelę
        /// </summary>
        public PrintTable Table()
        {
            return new PrintTable();
        }

        /// <summary>
        /// Funkcja tworząca duży nagłówek (tytuł wydruku)
        /// </summary>
        /// <param name="text">Tekst</param>
        /// <param name="width">Szerokość [%]</param>
        public PrintTable HeaderLarge(string text, int width)
        {
            return Line(Text(text, width, 0, TextAlignment.Center, TextStyle.Bold, 14));
        }

        /// <summary>
        /// Funkcja tworząca mały nagłówek
        /// </summary>
        /// <param name="text">Tekst</param>
        /// <param name="width">Szerokość [%]</param>
        public PrintTable HeaderSmall(string text, int width)
        {
            return Line(Text(text, width, 0, TextAlignment.Center, TextStyle.Normal, 8));
        }

        /// <summary>
        /// Funkcja tworząca odstęp o wysokości pustego wiersza
        /// </summary>
        public PrintTable Space()
        {
            return Line(Text("", 100, 0, TextAlignment.Left, TextStyle.Normal, 9));
        }

        private PrintTable Line(PrintText printText)
        {
            PrintTable printTable = Table();
            printTable.NewRow();
            printTable.Add(printText);
            printTable.Close();
            return printTable;
        }
    }
}
