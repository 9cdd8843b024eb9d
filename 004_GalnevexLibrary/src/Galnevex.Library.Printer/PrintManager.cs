/*
 * Lays out print tables on A4 page images. Callers register header tables, which repeat on every
 * page, and content tables, and can set margins and the footer. Render then flattens all content
 * rows and measures each one with a Printer to decide how many rows fit on each page. Only after
 * that does it draw each page: headers first, then that page's rows, then an optional footer with
 * the date and "page X of N". Cell widths are percentages of the page width between the margins.
 */
using System;
using System.Collections.ObjectModel;
using System.Drawing;
using Galnevex.Library.Data;

namespace Galnevex.Library.Printer
{
    /// <summary>
    /// Manager druku: tytuł, marginesy, nagłówek powtarzany na każdej stronie i treść dzielona na strony A4
    /// </summary>
    public class PrintManager
    {
        /// <summary>
        /// Sizes are in millimetres; Render swaps them for landscape pages.
        /// </summary>
        private const float PageWidth = 210; // Szerokość strony A4 [mm]
        private const float PageHeight = 297; // Wysokość strony A4 [mm]

        private string title;
        private string fontFamily;
        private float marginTop;
        private float marginRight;
        private float marginBottom;
        private float marginLeft;
        private bool printFooter;
        private Collection<PrintTable> headers;
        private Collection<PrintTable> items;

        /// <summary>
        /// Konstruktor
        /// </summary>
        public PrintManager()
        {
            title = "";
            fontFamily = "Arial";
            // Defaults to 5 mm on every side with the footer turned on.
            SetMargins(5, 5, 5, 5, true);
            headers = new Collection<PrintTable>();
            items = new Collection<PrintTable>();
        }

        /// <summary>
        /// Tytuł wydruku
        /// </summary>
        public string Title { get => title; set => title = value; }

        /// <summary>
        /// PrintFunctions sets this when its font is changed, so footers use the same font family
        /// as the rest of the printout.
        /// </summary>
        internal string FontFamily { get => fontFamily; set => fontFamily = value; }

        /// <summary>
        /// Metoda ustawiająca marginesy strony i stopkę
        /// </summary>
        /// <param name="top">Margines górny [mm]</param>
        /// <param name="right">Margines prawy [mm]</param>
        /// <param name="bottom">Margines dolny [mm]</param>
        /// <param name="left">Margines lewy [mm]</param>
        /// <param name="printFooter">Określa, czy drukować stopkę z numerem strony</param>
        public void SetMargins(float top, float right, float bottom, float left, bool printFooter)
        {
            marginTop = top;
            marginRight = right;
            marginBottom = bottom;
            marginLeft = left;
            this.printFooter = printFooter;
        }

        /// <summary>
        /// Metoda dodająca element nagłówka, powtarzanego na każdej stronie
        /// </summary>
        /// <param name="printTable">Element</param>
        public void AddHeader(PrintTable printTable)
        {
            headers.Add(printTable);
        }

        /// <summary>
        /// Metoda dodająca element treści
        /// </summary>
        /// <param name="printTable">Element</param>
        public void Add(PrintTable printTable)
        {
            items.Add(printTable);
        }

        /// <summary>
        /// Funkcja rysująca wydruk na obrazach stron z PrintImageDriver.Instance; wiersze treści, które nie mieszczą się na stronie, przechodzą na następną
        /// </summary>
        /// <param name="landscape">Orientacja pozioma strony</param>
        /// <returns>Obrazy kolejnych stron</returns>
        public Collection<Image> Render(bool landscape)
        {
            // In landscape the page is 297 mm wide and 210 mm high, so a 5 mm margin on each side
            // leaves a content width of 287 mm.
            float width = landscape ? PageHeight : PageWidth;
            float height = landscape ? PageWidth : PageHeight;
            float contentWidth = width - marginLeft - marginRight;

            // Rows of all content tables go into one list, so a page break can fall between any
            // two rows, even inside a table.
            Collection<Collection<PrintText>> rows = new Collection<Collection<PrintText>>();
            foreach (PrintTable printTable in items)
            {
                foreach (Collection<PrintText> row in printTable.Rows)
                {
                    rows.Add(row);
                }
            }

            // This first image is used for measuring and later becomes page 1.
            Image image = PrintImageDriver.Instance.CreateImage(width, height);
            Printer printer = new Printer(image, width);

            // Content starts below the total height of all header rows, and this is the same on
            // every page.
            float top = marginTop;
            foreach (PrintTable printTable in headers)
            {
                foreach (Collection<PrintText> row in printTable.Rows)
                {
                    top = top + RowHeight(printer, row, contentWidth);
                }
            }

            float bottom = height - marginBottom;
            if (printFooter)
            {
                // Room for the footer is measured with empty text at the footer font size.
                bottom = bottom - printer.TextHeight(Footer("", TextAlignment.Left), contentWidth);
            }

            // The list starts with one page of zero rows, so empty content still gives one page
            // with headers and footer.
            Collection<int> pageRows = new Collection<int> { 0 }; // Liczba wierszy treści na kolejnych stronach
            float y = top;
            foreach (Collection<PrintText> row in rows)
            {
                float rowHeight = RowHeight(printer, row, contentWidth);
                // A break happens only if the current page already has a row. A row taller than
                // the free space therefore sits alone on its page and runs past the bottom instead
                // of looping. Example: top 20, bottom 285, y 280, row 10 gives 290 > 285, so a new
                // page starts at y = 20.
                if (y + rowHeight > bottom && pageRows[pageRows.Count - 1] > 0)
                {
                    pageRows.Add(0);
                    y = top;
                }

                pageRows[pageRows.Count - 1]++;
                y = y + rowHeight;
            }

            Collection<Image> pages = new Collection<Image>();
            int index = 0;
            for (int page = 0; page < pageRows.Count; page++)
            {
                // The previous page's image stays in pages; only its Printer is disposed before a
                // new image is made.
                if (page > 0)
                {
                    printer.Dispose();
                    image = PrintImageDriver.Instance.CreateImage(width, height);
                    printer = new Printer(image, width);
                }

                y = marginTop;
                foreach (PrintTable printTable in headers)
                {
                    foreach (Collection<PrintText> row in printTable.Rows)
                    {
                        y = y + DrawRow(printer, row, y, contentWidth);
                    }
                }

                // index runs over rows in the same order as the counting pass, so each page draws
                // exactly the rows counted for it.
                for (int i = 0; i < pageRows[page]; i++)
                {
                    y = y + DrawRow(printer, rows[index], y, contentWidth);
                    index++;
                }

                if (printFooter)
                {
                    PrintText date = Footer(DateTime.Now.ToString("yyyy-MM-dd HH:mm"), TextAlignment.Left);
                    // The total page count is known here because pagination finished before any
                    // drawing.
                    PrintText number = Footer("Strona " + (page + 1) + " z " + pageRows.Count, TextAlignment.Right);
                    float footerHeight = printer.TextHeight(date, contentWidth);
                    // The date and the page number go into the same rectangle, one aligned left
                    // and one aligned right.
                    printer.DrawText(date, marginLeft, height - marginBottom - footerHeight, contentWidth, footerHeight);
                    printer.DrawText(number, marginLeft, height - marginBottom - footerHeight, contentWidth, footerHeight);
                }

                pages.Add(image);
            }

            // Disposes the last Printer; the images themselves go back to the caller.
            printer.Dispose();
            return pages;
        }

        private PrintText Footer(string text, TextAlignment textAlignment)
        {
            return new PrintText(text, fontFamily, 7, 100, 0, textAlignment, TextStyle.Normal);
        }

        private float RowHeight(Printer printer, Collection<PrintText> row, float contentWidth)
        {
            float rowHeight = 0;
            foreach (PrintText printText in row)
            {
                // A cell's width is its percentage of the content width, so 50% of 200 mm is 100
                // mm. The row takes the height of its tallest cell.
                rowHeight = Math.Max(rowHeight, printer.TextHeight(printText, printText.Width * contentWidth / 100));
            }

            return rowHeight;
        }

        private float DrawRow(Printer printer, Collection<PrintText> row, float top, float contentWidth)
        {
            float rowHeight = RowHeight(printer, row, contentWidth);
            float left = marginLeft;
            foreach (PrintText printText in row)
            {
                float cellWidth = printText.Width * contentWidth / 100;
                // Every cell gets the full row height so that borders and fills line up. Each cell
                // starts where the previous one ended.
                printer.DrawText(printText, left, top, cellWidth, rowHeight);
                left = left + cellWidth;
            }

            return rowHeight;
        }
    }
}
