using System.Collections.ObjectModel;
using System.Drawing;

namespace Galnevex.Library.Printer
{
    /// <summary>
    /// Tabela wydruku: wiersze komórek o szerokościach w % szerokości strony
    /// </summary>
    public class PrintTable
    {
        private Collection<Collection<PrintText>> rows;
        private Collection<PrintText> row;

        /// <summary>
        /// Konstruktor
        /// </summary>
        public PrintTable()
        {
            rows = new Collection<Collection<PrintText>>();
        }

        internal Collection<Collection<PrintText>> Rows => rows;

        /// <summary>
        /// Metoda kończąca bieżący wiersz i rozpoczynająca nowy
        /// </summary>
        public void NewRow()
        {
            Close();
            row = new Collection<PrintText>();
        }

        /// <summary>
        /// Metoda dodająca komórkę do bieżącego wiersza
        /// </summary>
        /// <param name="printText">Komórka</param>
        public void Add(PrintText printText)
        {
            row.Add(printText);
        }

        /// <summary>
        /// Metoda dodająca komórkę z wypełnieniem tła do bieżącego wiersza
        /// </summary>
        /// <param name="printText">Komórka</param>
        /// <param name="fill">Kolor wypełnienia</param>
        public void Add(PrintText printText, Color fill)
        {
            printText.Fill = fill;
            Add(printText);
        }

        /// <summary>
        /// Metoda kończąca bieżący wiersz tabeli
        /// </summary>
        public void Close()
        {
            if (row != null && row.Count > 0)
            {
                rows.Add(row);
            }

            row = null;
        }
    }
}
