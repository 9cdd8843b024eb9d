using System.Collections.ObjectModel;
using System.Data;
using Galnevex.Library.Printer;

namespace Galnevex.Library.Data
{
    /// <summary>
    /// Metoda tworząca wydruk w managerze druku.
    /// </summary>
    public delegate void PrintDelegate(PrintManager printManager);

    /// <summary>
    /// Pozycja listy wydruków widoku.
    /// </summary>
    public class PrintItem
    {
        private string title;
        private PrintDelegate createPrint;

        public PrintItem(string title, PrintDelegate createPrint)
        {
            this.title = title;
            this.createPrint = createPrint;
        }

        /// <summary>
        /// Tworzy nowy wydruk (PrintManager) metodą pozycji.
        /// </summary>
        public PrintManager CreatePrint()
        {
            PrintManager = new PrintManager();
            createPrint(PrintManager);
            return PrintManager;
        }

        public string Title
        {
            get { return title; }
        }

        /// <summary>
        /// Manager druku z ostatnio utworzonym wydrukiem.
        /// </summary>
        public PrintManager PrintManager { get; set; }

        /// <summary>
        /// Widok, który utworzył pozycję wydruku.
        /// </summary>
        public View PrintModule { get; set; }

        /// <summary>
        /// Zaznaczone wiersze widoku w chwili drukowania.
        /// </summary>
        public Collection<DataRow> Rows { get; set; }

        /// <summary>
        /// Widoczne wiersze widoku w chwili drukowania.
        /// </summary>
        public Collection<DataRow> VisibleRows { get; set; }

        /// <summary>
        /// Metoda odświeżająca widok po wydruku.
        /// </summary>
        public EventDelegate RefreshView { get; set; }
    }
}
