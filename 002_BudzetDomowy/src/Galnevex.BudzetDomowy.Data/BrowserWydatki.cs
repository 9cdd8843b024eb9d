/*
 * Records expenses (WYDATEK rows) with date, category, place, wallet, description and amount, plus
 * optional line items for the purchase. BrowserWydatki lists expenses with a total of the amounts,
 * trees for date, category, place and wallet, and previews of line items and attachments.
 * EditorWydatki fills a new expense either from a recurring expense passed through WydatekStaly or
 * with a date suggested by the settings. It shows the chosen wallet's available balance in the
 * amount caption and checks the amount against the category's spending limit. GridSzczegoly and
 * EditorSzczegoly list and edit the POZYCJA line items.
 */
using System;
using System.Data;
using Galnevex.Library.Data;

namespace Galnevex.BudzetDomowy.Data
{
    #region Klasa BrowserWydatki

    /// <summary>
    /// Tabela <b>Wydatek</b>, informacja o poszczególnych wydatkach, kwoty oraz data.
    /// </summary>
    public class BrowserWydatki : Browser
    {
        #region Konstruktor

        /// <summary>
        /// Konstruktor.
        /// </summary>
        public BrowserWydatki()
        {
            TableName = "WYDATEK";
            Title = "Wydatki";
            ImageFileName = "wydatki.png";
            Editor = typeof(EditorWydatki);

            AddColumn("Data", "DATA", GridColumnType.Date, true, 0, true, 0);
            AddColumn("Kategoria", "IDENTYFIKATOR", "KATEGORIA", GridColumnType.Text, true, 0, true, 0);
            AddColumn("Miejsce wydatku", "IDENTYFIKATOR", "MIEJSCE", GridColumnType.Text, true, 0, true, 0);
            AddColumn("Portfel", "IDENTYFIKATOR", "PORTFEL", GridColumnType.Text, true, 0, true, 0);
            AddColumn("Opis", "OPIS", GridColumnType.Text, true, 0, true, 0);
            AddColumn("Kwota" + Biblioteka.JednostkaWaluta, "KWOTA", GridColumnType.Currency, true, 0, true, 0);

            // Totals KWOTA over the listed rows and labels the total with the currency name.
            AddSum("Suma wydatków", "KWOTA", Biblioteka.Waluta);

            AddGridPreview(new GridSzczegoly());
            AddGridPreviewAttachments();

            base.SetLeftTopTreeDate("Daty", "DATA", "WYDATEK");
            base.SetLeftBottomTreeCategory("Kategorie", "IDENTYFIKATOR", "KATEGORIA", "", "", @"kategorie.png", typeof(EditorKategorie));
            base.SetRightTopTreeList("Miejsca wydatków", "IDENTYFIKATOR", "MIEJSCE", "", "", @"miejscawydatkow.png", typeof(EditorMiejscaWydatkow));
            base.SetRightBottomTreeList("Portfele", "IDENTYFIKATOR", "PORTFEL", "", "", @"portfele.png", typeof(EditorPortfele));
        }
        #endregion
    }
    #endregion

    #region Klasa EditorWydatki

    /// <summary>
    /// Tabela <b>Wydatek</b>.
    /// </summary>
    public class EditorWydatki : Editor
    {
        #region Konstruktor

        /// <summary>
        /// Konstruktor.
        /// </summary>
        public EditorWydatki()
        {
            TableName = "WYDATEK";
            DescriptionColumnName = "OPIS";
            ImageFileName = "wydatki.png";

            SetSaveFields("ID_KATEGORIA, ID_MIEJSCE, ID_PORTFEL, DATA");
        }
        #endregion

        #region Metody public

        /// <summary>
        /// Id of the STALE row to copy from when a new expense is created. It stays 0 unless
        /// WydatekStaly is called, and SetDefault is its only reader.
        /// </summary>
        long idStale;
        /// <summary>
        /// Has an effect only if called before SetDefault runs for the new record.
        /// </summary>
        public void WydatekStaly(long idStale)
        {
            this.idStale = idStale;
        }

        /// <summary>
        /// Tworzy pole edytora.
        /// </summary>
        protected override void Create()
        {
            AddSection("Dane podstawowe");
            AddDataField("Data powstania wydatku", "DATA", EditorFieldType.Date, true, 0);
            // Categories are picked from the TreeKategorie tree, while place and wallet are picked
            // from flat browsers.
            AddDataField("Kategoria wydatków", "ID_KATEGORIA", "ID_KATEGORIA", "IDENTYFIKATOR", "KATEGORIA", "", "", true, typeof(TreeKategorie), "ID_KATEGORIA");
            AddDataField("Miejsce powstania wydatku", "ID_MIEJSCE", "ID_MIEJSCE", "IDENTYFIKATOR", "MIEJSCE", "", "", true, typeof(BrowserMiejscaWydatkow), "ID_MIEJSCE");
            AddDataField("Portfel (sposób zapłaty)", "ID_PORTFEL", "ID_PORTFEL", "IDENTYFIKATOR", "PORTFEL", "", "", true, typeof(BrowserPortfele), "ID_PORTFEL");
            AddDataField("Szczegółowy opis wydatku", "OPIS", EditorFieldType.LongText, false, 0);
            // This caption is a placeholder. ValueChanged replaces it with the real balance once
            // the wallet field is set or loaded.
            AddDataField("Kwota (dostępne: 00000,00)" + Biblioteka.JednostkaWaluta, "KWOTA", EditorFieldType.Currency, true, 0);

            //Dołącza szczegóły zakupów
            AddSection("Szczegoły zakupów", new GridSzczegoly(), false);
            AddSectionAttachments();
        }

        /// <summary>
        /// Wczytuje zawartość wiersza.
        /// </summary>
        protected override void LoadData()
        {
            // Calling ValueChanged on the wallet field after the base load makes the amount
            // caption show the balance right away. It shows the loaded expense's wallet, or all
            // wallets when the field is empty, without waiting for the user to change the field.
            base.LoadData();
            ValueChanged(this["ID_PORTFEL"]);
        }

        /// <summary>
        /// Przypisuje domyślne wartości, złamana część samego formatki nowy rekord.
        /// </summary>
        protected override void SetDefault()
        {
            // A positive idStale copies date, category, place, wallet, description, amount and the
            // STALE id itself from that recurring expense. If the row no longer exists, nothing is
            // filled, not even the date. With no idStale, the date is set to now only when the
            // PodpowiadanieDat setting equals PodpowiadanieDat.Aktualna.
            if (idStale > 0)
            {
                DataRow row = DataBase.TopSelect("*", "STALE", DataFunctions.WhereIdentity("STALE", idStale));
                if (row != null)
                {
                    this["ID_STALE"].Value = row["ID_STALE"];
                    this["DATA"].Value = row["DATA"];
                    this["ID_KATEGORIA"].Value = row["ID_KATEGORIA"];
                    this["ID_MIEJSCE"].Value = row["ID_MIEJSCE"];
                    this["ID_PORTFEL"].Value = row["ID_PORTFEL"];
                    this["OPIS"].Value = row["OPIS"];
                    this["KWOTA"].Value = row["KWOTA"];
                }
            }
            else if (Settings.ReadInt("Wydatki", "PodpowiadanieDat") == PodpowiadanieDat.Aktualna)
                this["DATA"].Value = Now;
        }

        /// <summary>
        /// Metoda wywoływana po zmianie wartości pola.
        /// </summary>
        /// <param name="editorField">Zmieninione pole.</param>
        protected override void ValueChanged(EditorField editorField)
        {
            base.ValueChanged(editorField);
            // Only a change of wallet triggers the recount; other fields get just the base
            // handling.
            if (editorField.ColumnName == "ID_PORTFEL")
            {
                decimal suma;
                decimal sumaWydan;
                decimal sumaWplyw;
                decimal sumaTransZrod;
                decimal sumaTransDocl;
                // Balance of one wallet, as an example: income 1000.00 plus incoming transfers
                // 200.00, minus expenses 300.00 and outgoing transfers 100.00, gives 800.00. The
                // caption shows that figure with two decimals.
                if (editorField.IsNull == false)
                {
                    sumaWydan = Utils.ToDecimal(DataFunctions.Function("TOTAL", "KWOTA", "WYDATEK", DataFunctions.WhereIdentity("PORTFEL", Convert.ToInt64(editorField.Value))));
                    sumaWplyw = Utils.ToDecimal(DataFunctions.Function("TOTAL", "KWOTA", "DOCHOD", DataFunctions.WhereIdentity("PORTFEL", Convert.ToInt64(editorField.Value))));
                    sumaTransZrod = Utils.ToDecimal(DataFunctions.Function("TOTAL", "KWOTA", "TRANSFER", DataFunctions.WhereIdentity("PORTFEL_ZRODLOWY", Convert.ToInt64(editorField.Value))));
                    sumaTransDocl = Utils.ToDecimal(DataFunctions.Function("TOTAL", "KWOTA", "TRANSFER", DataFunctions.WhereIdentity("PORTFEL_DOCELOWY", Convert.ToInt64(editorField.Value))));
                }
                else
                {
                    // With no wallet chosen, the balance covers all wallets. Each transfer moves
                    // money from one wallet to another, so transfers leave the overall total
                    // unchanged and are counted as 0.
                    sumaWydan = Utils.ToDecimal(DataFunctions.Function("TOTAL", "KWOTA", "WYDATEK", ""));
                    sumaWplyw = Utils.ToDecimal(DataFunctions.Function("TOTAL", "KWOTA", "DOCHOD", ""));
                    sumaTransZrod = 0;
                    sumaTransDocl = 0;
                }
                suma = (sumaWplyw + sumaTransDocl) - (sumaWydan + sumaTransZrod);
                this["KWOTA"].Caption = "Kwota (dostępne: " + suma.ToString("F2") + ")" + Biblioteka.JednostkaWaluta;
            }
        }

        /// <summary>
        /// Sprawdza warunki zapisu.
        /// </summary>
        /// <param name="message">Komunikat do wyświetlenia.</param>
        /// <returns>Wynik sprawdzenia</returns>
        public override bool ConditionalValidation(out string message)
        {
            message = "";
            DataRow row = DataBase.TopSelect("*", "KATEGORIA", DataFunctions.WhereIdentity("KATEGORIA", Convert.ToInt64(this["ID_KATEGORIA"].Value)));
            // A limit of 0 or less means the category has no limit. The comparison is strict: with
            // a limit of 500, an amount of 500 passes, while 650 returns false with a message
            // naming the category and its limit.
            if (row != null && Utils.ToDecimal(row["LIMIT_WYDATKOW"]) > 0 && Utils.ToDecimal(this["KWOTA"].Value) > Utils.ToDecimal(row["LIMIT_WYDATKOW"]))
            {
                message = "Ustalony limit wydatków w kategori \"" + row["IDENTYFIKATOR"].ToString() + "\" to " + row["LIMIT_WYDATKOW"].ToString() + " " + Biblioteka.Waluta + ". Czy mimo to chcesz zapisać wydatek?";
                return false;
            }
            return true;
        }
        #endregion
    }
    #endregion

    #region Klasa GridSzczegoly

    /// <summary>
    /// Wyświetla wszystkie pozycje zakupów danego paragonu.
    /// </summary>
    public class GridSzczegoly : Grid
    {
        #region Konstruktor

        /// <summary>
        /// Konstruktor.
        /// </summary>
        public GridSzczegoly()
        {
            // Each POZYCJA row is one purchased item, with its name and price.
            TableName = "POZYCJA";
            Title = "Szczegóły zakupów";
            ImageFileName = "wydatki.png";
            Editor = typeof(EditorSzczegoly);

            AddColumn("Nazwa produktu lub usługi", "NAZWA", GridColumnType.Text, true, 0, true, 0);
            AddColumn("Kwota" + Biblioteka.JednostkaWaluta, "CENA", GridColumnType.Currency, true, 0, true, 0);
            // The sum is labelled with JednostkaWaluta after its square brackets are removed; the
            // column captions keep the brackets.
            AddSum("Suma", "CENA", Biblioteka.JednostkaWaluta.Replace("[", "").Replace("]", ""));
        }
        #endregion
    }
    #endregion

    #region Klasa EditorSzczegoly

    /// <summary>
    /// Pojedyncza pozycja zakupów.
    /// </summary>
    public class EditorSzczegoly : Editor
    {
        #region Konstruktor

        /// <summary>
        /// Konstruktor.
        /// </summary>
        public EditorSzczegoly()
        {
            TableName = "POZYCJA";
            DescriptionColumnName = "NAZWA";
            ImageFileName = "wydatki.png";

            // Unlike the other editors, this one builds its fields in the constructor rather than
            // in Create, and neither field is required.
            AddSection("Dane podstawowe");
            AddDataField("Nazwa produtku lub usługi", "NAZWA", EditorFieldType.String, false, 0);
            AddDataField("Kwota" + Biblioteka.JednostkaWaluta, "CENA", EditorFieldType.Currency, false, 0);
        }
        #endregion
    }
    #endregion
}
