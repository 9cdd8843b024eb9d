/*
 * Lists and edits transfers of money between two wallets (PORTFEL rows), stored in the TRANSFER
 * table. BrowserTransfery shows each transfer's date, kind, source and destination wallet names,
 * description and amount. Four side trees narrow the list by date, transfer kind, source wallet
 * and destination wallet. Rows open in EditorTransfery, where date, kind, both wallets and amount
 * are required and only the description is optional. The transfer kinds themselves are maintained
 * in BrowserTransferRodzaje, which a menu option opens.
 */
using Galnevex.Library.Data;

namespace Galnevex.BudzetDomowy.Data
{
    #region Klasa BrowserTransfery

    /// <summary>
    /// Tabela <b>Transfer</b>, zamiana środków pomiędzy <b>Portfelami</b>.
    /// </summary>
    public class BrowserTransfery : Browser
    {
        #region Konstruktor

        /// <summary>
        /// Konstruktor.
        /// </summary>
        public BrowserTransfery()
        {
            TableName = "TRANSFER";
            Title = "Transfery";
            ImageFileName = "transfery.png";
            Editor = typeof(EditorTransfery);

            AddColumn("Data transferu", "DATA", GridColumnType.Date, true, 0, true, 0);
            AddColumn("Rodzaj transferu", "IDENTYFIKATOR", "TRANSFER_RODZAJ", GridColumnType.Text, true, 0, true, 0);
            // TRANSFER holds two wallet ids, so each wallet name is read with a correlated
            // subquery per row under its own alias. The destination column below uses the alias
            // PORTFEL_DOCELOWY so the two names don't collide.
            AddColumn(0, "Portfel źródłowy", "SELECT IDENTYFIKATOR FROM PORTFEL WHERE ID_PORTFEL = TRANSFER.ID_PORTFEL_ZRODLOWY", "PORTFEL_ZRODLOWY", GridColumnType.Text, true, 0, true, 0);
            AddColumn(0, "Portfel docelowy", "SELECT IDENTYFIKATOR FROM PORTFEL WHERE ID_PORTFEL = TRANSFER.ID_PORTFEL_DOCELOWY", "PORTFEL_DOCELOWY", GridColumnType.Text, true, 0, true, 0);
            AddColumn("Opis", "OPIS", GridColumnType.Text, true, 0, true, 0);
            AddColumn("Kwota" + Biblioteka.JednostkaWaluta, "KWOTA", GridColumnType.Currency, true, 0, true, 0);

            base.SetLeftTopTreeDate("Daty transferów", "DATA", "TRANSFER");
            base.SetLeftBottomTreeList("Rodzaje transferów", "IDENTYFIKATOR", "TRANSFER_RODZAJ");
            base.SetRightTopTreeList("Portfele źródłowe", "IDENTYFIKATOR", "PORTFEL", "", "", @"portfele.png");
            base.SetRightBottomTreeList("Portfele docelowe", "IDENTYFIKATOR", "PORTFEL", "", "", @"portfele.png");
            // Both right-hand trees list the same PORTFEL table, so the column each one filters on
            // is set explicitly. The top tree filters by the source wallet id and the bottom tree
            // by the destination wallet id.
            TreeRightTop.FilterColumnName = "ID_PORTFEL_ZRODLOWY";
            TreeRightBottom.FilterColumnName = "ID_PORTFEL_DOCELOWY";

            // Opens the transfer kinds list from this browser, with the Control+R shortcut.
            AddOption(typeof(BrowserTransferRodzaje), OptionActions.Browse, "Rodzaje transferów", "transfery.png", "Rodzaje transferów...", "Control, R");
        }
        #endregion
    }
    #endregion

    #region Klasa EditorTransfery

    /// <summary>
    /// Tabela <b>Transfer</b>, zamiana kwoty pomiędzy portrlami.
    /// </summary>
    public class EditorTransfery : Editor
    {
        #region Konstruktor

        /// <summary>
        /// Konstruktor.
        /// </summary>
        public EditorTransfery()
        {
            TableName = "TRANSFER";
            DescriptionColumnName = "OPIS";
            ImageFileName = "transfery.png";
        }
        #endregion

        #region Metody protected

        /// <summary>
        /// Tworzy pole edytora.
        /// </summary>
        protected override void Create()
        {
            AddSection("Dane podstawowe");
            AddDataField("Data transferu", "DATA", EditorFieldType.Date, true, 0);
            AddDataField("Rodzaj transferu", "ID_TRANSFER_RODZAJ", "ID_TRANSFER_RODZAJ", "IDENTYFIKATOR", "TRANSFER_RODZAJ", "", "", true, typeof(BrowserTransferRodzaje), "ID_TRANSFER_RODZAJ");
            // The source and destination fields store into different TRANSFER columns, but both
            // look up ID_PORTFEL in PORTFEL through BrowserPortfele.
            AddDataField("Portfel źródłowy", "ID_PORTFEL_ZRODLOWY", "ID_PORTFEL", "IDENTYFIKATOR", "PORTFEL", "", "", true, typeof(BrowserPortfele), "ID_PORTFEL");
            AddDataField("Portfel docelowy", "ID_PORTFEL_DOCELOWY", "ID_PORTFEL", "IDENTYFIKATOR", "PORTFEL", "", "", true, typeof(BrowserPortfele), "ID_PORTFEL");
            AddDataField("Opis", "OPIS", EditorFieldType.LongText, false, 0);
            AddDataField("Kwota " + Biblioteka.JednostkaWaluta, "KWOTA", EditorFieldType.Currency, true, 0);
        }

        /// <summary>
        /// Przypisuje domyślne wartości, złamana część samego formatki nowy rekord
        /// </summary>
        protected override void SetDefault()
        {
            // A new transfer starts dated with the current time, and the user can change it before
            // saving.
            this["DATA"].Value = Now;
        }
        #endregion
    }
    #endregion
}
