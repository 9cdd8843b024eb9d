/*
 * Configures an edit form for ZRODLO rows in its constructor: IDENTYFIKATOR serves as the
 * description column, and the single section "Dane podstawowe" holds a string field for
 * IDENTYFIKATOR and a long-text field for OPIS, the same two columns the browser shows.
 */
using Galnevex.Library.Data;

namespace Galnevex.BudzetDomowy.Data
{
    /// <summary>
    /// Klasa obługująca redagowanie źródeł dochodów.
    /// </summary>
    public class EditorZrodlaDochodow : Editor
    {
        /// <summary>
        /// Konstruktor inicjujący klasę.
        /// </summary>
        public EditorZrodlaDochodow()
        {
            this.TableName = "ZRODLO";
            this.DescriptionColumnName = "IDENTYFIKATOR";
            this.ImageFileName = "zrodladochodow.png";
            this.AddSection("Dane podstawowe");
            this.AddDataField("Nazwa źródła dochodów", "IDENTYFIKATOR", EditorFieldType.String, true, 0, "", null);
            this.AddDataField("Opis", "OPIS", EditorFieldType.LongText, true, 0, "", null);
        }
    }
}
