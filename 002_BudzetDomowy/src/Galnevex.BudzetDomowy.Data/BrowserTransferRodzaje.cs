using Galnevex.Library.Data;

namespace Galnevex.BudzetDomowy.Data
{
    /// <summary>
    /// Tabela <b>Transfer_Rodzaj</b>.
    /// <p>Opisuje rodzaje transferu kontrolują maksymalna wielkość środów jaka może być przelana</p>
    /// </summary>
    public class BrowserTransferRodzaje : Browser
    {
        /// <summary>
        /// Konstruktor.
        /// </summary>
        public BrowserTransferRodzaje()
        {
            // Each row is a transfer kind with a cap on the amount moved out; the name column also
            // serves as the record description in the editor.
            TableName = "TRANSFER_RODZAJ";
            Title = "Rodzaje transferów";
            ImageFileName = "transfery.png";
            Editor = typeof(EditorTransferRodzaje);

            AddColumn("Nazwa transferu", "IDENTYFIKATOR", GridColumnType.Text, true, 0, true, 0);
            // The unit suffix is appended to the header, so the column shows amounts in the
            // program's currency.
            AddColumn("Limit kwoty wychodzącej" + Biblioteka.JednostkaWaluta, "LIMIT_KWOTY", GridColumnType.Currency, true, 0, true, 0);
        }
    }

    /// <summary>
    /// Tabela <b>Transfer_Rodzaj</b>.
    /// <p>Opisuje rodzaje transferu kontrolują maksymalna wielkość środów jaka może być przelana</p>
    /// </summary>
    public class EditorTransferRodzaje : Editor
    {
        /// <summary>
        /// Konstruktor.
        /// </summary>
        public EditorTransferRodzaje()
        {
            TableName = "TRANSFER_RODZAJ";
            DescriptionColumnName = "IDENTYFIKATOR";

            ImageFileName = "transfery.png";
        }
        #region Metody protected

        /// <summary>
        /// Tworzy pole edytora.
        /// </summary>
        protected override void Create()
        {
            // Only the name is required; the limit field is optional and may stay empty.
            AddSection("Dane podstawowe");
            AddDataField("Nazwa transferu", "IDENTYFIKATOR", EditorFieldType.String, true, 0, "", null);
            AddDataField("Limit kwoty wychodzącej" + Biblioteka.JednostkaWaluta, "LIMIT_KWOTY", EditorFieldType.Currency, false, 0, "", null);
        }
        #endregion
    }
}
