/*
 * Configures a browser over the ZRODLO table entirely in its constructor: it sets the title and
 * image, two text columns for IDENTYFIKATOR and OPIS, EditorZrodlaDochodow as the editor type, and
 * a new BrowserDochody as the grid preview.
 */
using Galnevex.Library.Data;

namespace Galnevex.BudzetDomowy.Data
{
    /// <summary>
    /// Klasa odpowiedzialna za przeglądarkę źródeł dochodów.
    /// </summary>
    public class BrowserZrodlaDochodow : Browser
    {
        /// <summary>
        /// Konstruktor inicjujący klasę.
        /// </summary>
        public BrowserZrodlaDochodow()
            : base()
        {
            this.TableName = "ZRODLO";
            this.Title = "Źródla dochodów";
            this.ImageFileName = "zrodladochodow.png";
            this.Editor = typeof(EditorZrodlaDochodow);
            this.AddColumn("Nazwa źródła dochodów", "IDENTYFIKATOR", GridColumnType.Text, true, 0, true, 0);
            this.AddColumn("Opis", "OPIS", GridColumnType.Text, true, 0, true, 0);
            AddGridPreview(new BrowserDochody(), "");
        }
    }
}
