/*
 * Manages recurring expenses (STALE rows) and advances them once they fall due.
 * DataListWydatkiStaleCzestotliwosc maps the frequency codes 1 to 10 to labels, used by both the
 * grid column and the editor field. BrowserWydatkiStale and EditorWydatkiStale list and edit these
 * rows, and new rows start active. WydatkiStaleAutomat walks the active rows whose next payment
 * date has arrived. Each call to Nastepny first moves the previously returned row's date on by its
 * frequency, or deactivates a one-time row, and then exposes the next due row through IdStale.
 * When the rows run out, Nastepny reads the table again, so rows that are still due come round
 * again.
 */
using System;
using System.Collections.ObjectModel;
using System.Data;
using Galnevex.Library.Data;

namespace Galnevex.BudzetDomowy.Data
{
    #region Klasa DataListWydatkiStaleCzestotliwosc

    /// <summary>
    /// Kolekcja częstotliwości płatności.
    /// </summary>
    public class DataListWydatkiStaleCzestotliwosc : Collection<DataFieldListItem>
    {
        #region Stałe

        /// <summary>
        /// These values are stored in STALE.CZESTOTLIWOSC. The switch in
        /// WydatkiStaleAutomat.Nastepny depends on them; for example Kwartal = 7 lands on case 6
        /// and adds three months.
        /// </summary>
        public const int Jednorazowo = 1;
        public const int Codziennie = 2;
        public const int Tydzien = 3;
        public const int DwaTygodnie = 4;
        public const int Miesiac = 5;
        public const int DwaMiesiace = 6;
        public const int Kwartal = 7;
        public const int PolRoku = 8;
        public const int Rok = 9;
        public const int DwaLata = 10;
        #endregion

        #region Konstruktor

        /// <summary>
        /// Konstruktor.
        /// </summary>
        public DataListWydatkiStaleCzestotliwosc()
        {
            this.Add(new DataFieldListItem(Jednorazowo, "Jednorazowo"));
            this.Add(new DataFieldListItem(Codziennie, "Codziennie"));
            this.Add(new DataFieldListItem(Tydzien, "Co tydzień"));
            this.Add(new DataFieldListItem(DwaTygodnie, "Co dwa tygodnie"));
            this.Add(new DataFieldListItem(Miesiac, "Co miesiąc"));
            this.Add(new DataFieldListItem(DwaMiesiace, "Co dwa miesiące"));
            this.Add(new DataFieldListItem(Kwartal, "Co kwartał"));
            this.Add(new DataFieldListItem(PolRoku, "Co pół roku"));
            this.Add(new DataFieldListItem(Rok, "Co rok"));
            this.Add(new DataFieldListItem(DwaLata, "Co dwa lata"));
        }
        #endregion
    }
    #endregion

    #region Klasa BrowserWydatkiStale

    /// <summary>
    /// Tabela <b>Wydatki stałe</b>, potencajlne operacje finansowe.
    /// </summary>
    public class BrowserWydatkiStale : Browser
    {
        #region Konstruktor

        /// <summary>
        /// Konstruktor.
        /// </summary>
        public BrowserWydatkiStale()
        {
            TableName = "STALE";
            Title = "Wydatki stałe";
            ImageFileName = "wydatkistale.png";
            Editor = typeof(EditorWydatkiStale);

            AddColumn("Data następnej płatności", "DATA", GridColumnType.Date, true, 0, true, 0);
            // The frequency column shows the list labels in place of the stored numbers.
            AddColumn("Częstotliwość opłat", "CZESTOTLIWOSC", new DataListWydatkiStaleCzestotliwosc(), true, 0, true, 0);
            AddColumn("Kategoria", "IDENTYFIKATOR", "KATEGORIA", GridColumnType.Text, true, 0, true, 0);
            AddColumn("Miejsce wydatku", "IDENTYFIKATOR", "MIEJSCE", GridColumnType.Text, true, 0, true, 0);
            AddColumn("Portfel", "IDENTYFIKATOR", "PORTFEL", GridColumnType.Text, true, 0, true, 0);
            AddColumn("Opis", "OPIS", GridColumnType.Text, true, 0, true, 0);
            AddColumn("Kwota" + Biblioteka.JednostkaWaluta, "KWOTA", GridColumnType.Currency, true, 0, true, 0);
            AddColumn("Aktywne", "AKTYWNY", GridColumnType.Boolean, true, 0, true, 0);

            base.SetLeftTopTreeCategory("Kategorie", "IDENTYFIKATOR", "KATEGORIA", "", "", @"kategorie.png", typeof(EditorKategorie));
            base.SetRightTopTreeList("Miejsca wydatków", "IDENTYFIKATOR", "MIEJSCE", "", "", @"miejscawydatkow.png", typeof(EditorMiejscaWydatkow));
            base.SetRightBottomTreeList("Portfele", "IDENTYFIKATOR", "PORTFEL", "", "", @"portfele.png", typeof(EditorPortfele));

            AddGridPreview(new BrowserWydatki());
        }
        #endregion
    }
    #endregion

    #region Klasa EditorWydatkiStale

    /// <summary>
    /// Tabela <b>Wydatki stałe</b>, potencajlne operacje finansowe.
    /// </summary>
    public class EditorWydatkiStale : Editor
    {
        #region Konstruktor

        /// <summary>
        /// Konstruktor.
        /// </summary>
        public EditorWydatkiStale()
        {
            TableName = "STALE";
            DescriptionColumnName = "OPIS";
            ImageFileName = "wydatkistale.png";

            AddSection("Dane podstawowe");
            AddDataField("Data następnej płatności", "DATA", EditorFieldType.Date, true, 0);
            AddDataField("Częstotliwość opłat", "CZESTOTLIWOSC", new DataListWydatkiStaleCzestotliwosc(), true);
            AddDataField("Kategoria wydatków", "ID_KATEGORIA", "ID_KATEGORIA", "IDENTYFIKATOR", "KATEGORIA", "", "", true, typeof(TreeKategorie), "ID_KATEGORIA");
            AddDataField("Miejsce powstania wydatku", "ID_MIEJSCE", "ID_MIEJSCE", "IDENTYFIKATOR", "MIEJSCE", "", "", true, typeof(BrowserMiejscaWydatkow), "ID_MIEJSCE");
            AddDataField("Portfel (sposób zapłaty)", "ID_PORTFEL", "ID_PORTFEL", "IDENTYFIKATOR", "PORTFEL", "", "", true, typeof(BrowserPortfele), "ID_PORTFEL");
            AddDataField("Szczegółowy opis wydatku", "OPIS", EditorFieldType.LongText, false, 0);
            AddDataField("Szacowana kwota płatności" + Biblioteka.JednostkaWaluta, "KWOTA", EditorFieldType.Currency, true, 0);
            AddDataField("Aktywne", "AKTYWNY", EditorFieldType.Boolean, false, 0);
            
            SetSaveFields("ID_KATEGORIA, ID_MIEJSCE, ID_PORTFEL, DATA, CZESTOTLIWOSC");
        }
        #endregion

        #region Metody protected

        /// <summary>
        /// Przypisuje domyślne wartości, złamana część samego formatki nowy rekord.
        /// </summary>
        protected override void SetDefault()
        {
            // New recurring expenses start active, so WydatkiStaleAutomat picks them up once their
            // date arrives.
            this["AKTYWNY"].Value = true;
        }
        #endregion
    }
    #endregion

    #region Klasa WydatkiStaleAutomat
    /// <summary>
    /// Odpowiada aktualizację wydatków stałych.
    /// </summary>
    public class WydatkiStaleAutomat
    {
        #region Pola
        /// <summary>
        /// Snapshot of the active STALE rows dated today or earlier. Nastepny replaces it after
        /// stepping through all of its rows.
        /// </summary>
        private DataTable dataTable;
        /// <summary>
        /// 1-based position of the row last returned by Nastepny. 0 means no row has been returned
        /// yet, so there is nothing to advance and IdStale cannot be read.
        /// </summary>
        private int licznik;
        #endregion

        #region Konstruktor
        /// <summary>
        /// Constructor
        /// </summary>
        public WydatkiStaleAutomat()
        {
            // date('now') is SQLite's current date as yyyy-MM-dd text, so DATA is compared with
            // today in that text form.
            dataTable = DataBase.Select("*", "STALE", "AKTYWNY = 1 AND DATA <= date('now')", "", "",0);
            licznik = 0;
        }
        #endregion

        #region Metody public
        /// <summary>
        /// Przechodzi do nastepnego elementu.
        /// </summary>
        /// <returns></returns>
        public bool Nastepny()
        {
            // An empty snapshot ends the walk at once, without advancing anything.
            if (dataTable.Rows.Count == 0)
                return false;
            //Aktualizuje tabele
            if (licznik > 0)
            {
                // Before moving on, the row returned by the previous call is advanced, so each
                // returned row is stepped exactly once.
                DataRow row;
                //Aktualizuje datę następnej płatności
                if (licznik == dataTable.Rows.Count)
                    row = DataBase.Update("STALE", Convert.ToInt64(dataTable.Rows[licznik - 1]["ID_STALE"]));
                else
                    row = DataBase.Update("STALE", Convert.ToInt64(dataTable.Rows[licznik - 1]["ID_STALE"]));
                long czestotliwosc = Convert.ToInt64(row["CZESTOTLIWOSC"]);
                // Frequency 1 (Jednorazowo) deactivates the row. Codes 2 to 10 move DATA forward
                // by one day, a week, two weeks, one, two, three or six months, one year or two
                // years. For example, CZESTOTLIWOSC 4 gives case 3 and adds 14 days. Any other
                // value leaves the row as it is.
                switch (czestotliwosc - 1)
                {
                    case 0:
                        row["AKTYWNY"] = false;
                        break;
                    case 1:
                        row["DATA"] = Convert.ToDateTime(row["DATA"]).AddDays(1);
                        break;
                    case 2:
                        row["DATA"] = Convert.ToDateTime(row["DATA"]).AddDays(7);
                        break;
                    case 3:
                        row["DATA"] = Convert.ToDateTime(row["DATA"]).AddDays(14);
                        break;
                    case 4:
                        row["DATA"] = Convert.ToDateTime(row["DATA"]).AddMonths(1);
                        break;
                    case 5:
                        row["DATA"] = Convert.ToDateTime(row["DATA"]).AddMonths(2);
                        break;
                    case 6:
                        row["DATA"] = Convert.ToDateTime(row["DATA"]).AddMonths(3);
                        break;
                    case 7:
                        row["DATA"] = Convert.ToDateTime(row["DATA"]).AddMonths(6);
                        break;
                    case 8:
                        row["DATA"] = Convert.ToDateTime(row["DATA"]).AddYears(1);
                        break;
                    case 9:
                        row["DATA"] = Convert.ToDateTime(row["DATA"]).AddYears(2);
                        break;
                }
                // DATA is written back as yyyy-MM-dd text, so the date('now') filter keeps
                // comparing text in the same form.
                row["DATA"] = Convert.ToDateTime(row["DATA"]).ToString("yyyy-MM-dd");
                DataBase.Post(row);
            }
            //Tworzy wydatek
            if (licznik < dataTable.Rows.Count)
            {
                // Moves to the next row of the snapshot; IdStale now reads row licznik - 1.
                licznik = licznik + 1;
                return true;
            }
            else
            {
                // After the last row has been advanced, the table is read again. A daily row that
                // was several days overdue is still due after one step and comes back, while rows
                // now dated in the future or made inactive drop out. licznik is set to 1, so
                // IdStale points at the first row of the new snapshot, and the next call advances
                // that row.
                dataTable = DataBase.Select("*", "STALE", "AKTYWNY = 1 AND DATA <= date('now')", "", "",0);
                licznik = 1;
                return (dataTable.Rows.Count > 0);
            }
        }

        /// <summary>
        /// Zwraca id obecnej tabeli wydatków stałych.
        /// </summary>
        public long IdStale
        {
            // licznik is 1-based, so the current row sits at index licznik - 1. The value is valid
            // only after Nastepny has returned true.
            get { return Convert.ToInt64(dataTable.Rows[licznik - 1]["ID_STALE"]); }
        }
        #endregion
    }
    #endregion
}
