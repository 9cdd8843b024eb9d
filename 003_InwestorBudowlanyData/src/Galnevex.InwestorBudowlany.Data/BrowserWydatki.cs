/*
 * Configures the grid view of expense records from the WYDATEK table: its columns, a total over
 * KWOTA, the columns shown by default and up to four filter trees placed around the grid. The
 * constructor does all of this in one pass. It sets the table and the editor type (EditorWydatki)
 * first, then adds the columns, and then picks each filter panel from an integer stored under the
 * "Wydatki" settings section. Lookup columns show a name or identifier from the ETAP, RODZAJ,
 * DOSTAWCA_WYKONAWCA, PLATNOSC and STATUS tables instead of the ids stored on the expense.
 */
using Galnevex.Library.Data;

namespace Galnevex.InwestorBudowlany.Data
{
    /// <summary>
    /// Grid browser for expenses; it has no members of its own, only configuration done in the
    /// constructor.
    /// </summary>
    public class BrowserWydatki : Browser
    {
        public BrowserWydatki()
        {
            // The table name is also passed to the date trees below as "WYDATEK", so a rename must
            // change both places.
            TableName = "WYDATEK";
            Title = "Wydatki";

            ImageFileName = "wydatki.png";

            // Records opened or added from this grid are edited with EditorWydatki.
            Editor = typeof(EditorWydatki);

            // The three-argument form binds a column of WYDATEK itself; the header is the first
            // argument and the column name the second.
            AddColumn("Data", "DATA", GridColumnType.Date);
            // The four-argument form takes a display column and the related table it comes from,
            // so the grid shows the stage name rather than ID_ETAP.
            AddColumn("Etap budowy", "NAZWA", "ETAP", GridColumnType.Text);
            AddColumn("Rodzaj opłaty", "NAZWA", "RODZAJ", GridColumnType.Text);
            AddColumn("Dostawca lub wykonawca", "IDENTYFIKATOR", "DOSTAWCA_WYKONAWCA", GridColumnType.Text);
            AddColumn("Forma zapłaty", "NAZWA", "PLATNOSC", GridColumnType.Text);
            AddColumn("Status", "NAZWA", "STATUS", GridColumnType.Text);
            AddColumn("Opis", "OPIS", GridColumnType.Text);
            // The header gets the currency unit suffix from Biblioteka, matching the sum caption
            // and the editor's amount field.
            AddColumn("Kwota" + Biblioteka.JednostkaWaluta, "KWOTA", GridColumnType.Currency);
            AddColumn("Rozliczony", "ROZLICZONY", GridColumnType.Boolean);

            AddGridPreviewAttachments();

            // The stored integer selects the tree for the top-left panel. A value matching no
            // DrzewaFiltrow case (for example a missing setting read as an unlisted number) leaves
            // that panel without a tree, because the switch has no default.
            switch (Settings.ReadInt("Wydatki", "LeftTop"))
            {
                // The date tree takes the date column and the table it is read from, here the
                // expense table itself.
                case DrzewaFiltrow.Data:
                    SetLeftTopTreeDate("Daty", "DATA", "WYDATEK");
                    break;
                // Stages use the category variant, while the other lookups use the list variant;
                // the editor likewise picks stages through TreeEtapy.
                case DrzewaFiltrow.Etap:
                    SetLeftTopTreeCategory("Etapy budowy", "NAZWA", "ETAP", "", "", "etapy.png", typeof(EditorEtapy));
                    break;
                case DrzewaFiltrow.Rodzaj:
                    SetLeftTopTreeList("Rodzaje opłat", "NAZWA", "RODZAJ", "", "", "formyzaplaty.png", typeof(EditorRodzajeOplat));
                    break;
                case DrzewaFiltrow.DostawcaWykonawca:
                    SetLeftTopTreeList("Dostawcy lub wykonawcy", "IDENTYFIKATOR", "DOSTAWCA_WYKONAWCA", "", "", "dostawcywykonawcy.png", typeof(EditorDostawcyWykonawcy));
                    break;
                case DrzewaFiltrow.Platnosc:
                    SetLeftTopTreeList("Formy zapłaty", "NAZWA", "PLATNOSC", "", "", "formyzaplaty.png", typeof(EditorFormyZaplaty));
                    break;
                case DrzewaFiltrow.Status:
                    SetLeftTopTreeList("Statusy", "NAZWA", "STATUS", "", "", "statusy.png", typeof(EditorStatusy));
                    break;
            }

            // The bottom-left, top-right and bottom-right panels repeat the same six choices, each
            // read from its own settings key, so a new filter type must be added to all four
            // switches.
            switch (Settings.ReadInt("Wydatki", "LeftBottom"))
            {
                case DrzewaFiltrow.Data:
                    SetLeftBottomTreeDate("Daty", "DATA", "WYDATEK");
                    break;
                case DrzewaFiltrow.Etap:
                    SetLeftBottomTreeCategory("Etapy budowy", "NAZWA", "ETAP", "", "", "etapy.png", typeof(EditorEtapy));
                    break;
                case DrzewaFiltrow.Rodzaj:
                    SetLeftBottomTreeList("Rodzaje opłat", "NAZWA", "RODZAJ", "", "", "formyzaplaty.png", typeof(EditorRodzajeOplat));
                    break;
                case DrzewaFiltrow.DostawcaWykonawca:
                    SetLeftBottomTreeList("Dostawcy lub wykonawcy", "IDENTYFIKATOR", "DOSTAWCA_WYKONAWCA", "", "", "dostawcywykonawcy.png", typeof(EditorDostawcyWykonawcy));
                    break;
                case DrzewaFiltrow.Platnosc:
                    SetLeftBottomTreeList("Formy zapłaty", "NAZWA", "PLATNOSC", "", "", "formyzaplaty.png", typeof(EditorFormyZaplaty));
                    break;
                case DrzewaFiltrow.Status:
                    SetLeftBottomTreeList("Statusy", "NAZWA", "STATUS", "", "", "statusy.png", typeof(EditorStatusy));
                    break;
            }

            switch (Settings.ReadInt("Wydatki", "RightTop"))
            {
                case DrzewaFiltrow.Data:
                    SetRightTopTreeDate("Daty", "DATA", "WYDATEK");
                    break;
                case DrzewaFiltrow.Etap:
                    SetRightTopTreeCategory("Etapy budowy", "NAZWA", "ETAP", "", "", "etapy.png", typeof(EditorEtapy));
                    break;
                case DrzewaFiltrow.Rodzaj:
                    SetRightTopTreeList("Rodzaje opłat", "NAZWA", "RODZAJ", "", "", "formyzaplaty.png", typeof(EditorRodzajeOplat));
                    break;
                case DrzewaFiltrow.DostawcaWykonawca:
                    SetRightTopTreeList("Dostawcy lub wykonawcy", "IDENTYFIKATOR", "DOSTAWCA_WYKONAWCA", "", "", "dostawcywykonawcy.png", typeof(EditorDostawcyWykonawcy));
                    break;
                case DrzewaFiltrow.Platnosc:
                    SetRightTopTreeList("Formy zapłaty", "NAZWA", "PLATNOSC", "", "", "formyzaplaty.png", typeof(EditorFormyZaplaty));
                    break;
                case DrzewaFiltrow.Status:
                    SetRightTopTreeList("Statusy", "NAZWA", "STATUS", "", "", "statusy.png", typeof(EditorStatusy));
                    break;
            }

            switch (Settings.ReadInt("Wydatki", "RightBottom"))
            {
                case DrzewaFiltrow.Data:
                    SetRightBottomTreeDate("Daty", "DATA", "WYDATEK");
                    break;
                case DrzewaFiltrow.Etap:
                    SetRightBottomTreeCategory("Etapy budowy", "NAZWA", "ETAP", "", "", "etapy.png", typeof(EditorEtapy));
                    break;
                case DrzewaFiltrow.Rodzaj:
                    SetRightBottomTreeList("Rodzaje opłat", "NAZWA", "RODZAJ", "", "", "formyzaplaty.png", typeof(EditorRodzajeOplat));
                    break;
                case DrzewaFiltrow.DostawcaWykonawca:
                    SetRightBottomTreeList("Dostawcy lub wykonawcy", "IDENTYFIKATOR", "DOSTAWCA_WYKONAWCA", "", "", "dostawcywykonawcy.png", typeof(EditorDostawcyWykonawcy));
                    break;
                case DrzewaFiltrow.Platnosc:
                    SetRightBottomTreeList("Formy zapłaty", "NAZWA", "PLATNOSC", "", "", "formyzaplaty.png", typeof(EditorFormyZaplaty));
                    break;
                case DrzewaFiltrow.Status:
                    SetRightBottomTreeList("Statusy", "NAZWA", "STATUS", "", "", "statusy.png", typeof(EditorStatusy));
                    break;
            }

            // The footer total sums KWOTA and carries the same currency suffix as the column
            // header.
            AddSum("Suma wydatków" + Biblioteka.JednostkaWaluta, "KWOTA");

            // Lookup columns are named here as table plus column, for example ETAP_NAZWA for the
            // NAZWA column read from ETAP above; any column not listed stays hidden until the user
            // shows it.
            SetDefaultVisible("DATA, ETAP_NAZWA, DOSTAWCA_WYKONAWCA_IDENTYFIKATOR, RODZAJ_NAZWA, KWOTA, OPIS");
        }
    }
}
