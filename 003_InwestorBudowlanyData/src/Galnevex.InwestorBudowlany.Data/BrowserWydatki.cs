using Galnevex.Library.Data;

namespace Galnevex.InwestorBudowlany.Data
{
    public class BrowserWydatki : Browser
    {
        public BrowserWydatki()
        {
            TableName = "WYDATEK";
            Title = "Wydatki";

            ImageFileName = "wydatki.png";

            Editor = typeof(EditorWydatki);

            AddColumn("Data", "DATA", GridColumnType.Date);
            AddColumn("Etap budowy", "NAZWA", "ETAP", GridColumnType.String);
            AddColumn("Rodzaj opłaty", "NAZWA", "RODZAJ", GridColumnType.String);
            AddColumn("Dostawca lub wykonawca", "IDENTYFIKATOR", "DOSTAWCA_WYKONAWCA", GridColumnType.String);
            AddColumn("Forma zapłaty", "NAZWA", "PLATNOSC", GridColumnType.String);
            AddColumn("Status", "NAZWA", "STATUS", GridColumnType.String);
            AddColumn("Opis", "OPIS", GridColumnType.String);
            AddColumn("Kwota" + Biblioteka.JednostkaWaluta, "KWOTA", GridColumnType.Money);
            AddColumn("Rozliczony", "ROZLICZONY", GridColumnType.Boolean);

            AddGridPreviewAttachments();

            switch (Settings.ReadInt("Wydatki", "LeftTop"))
            {
                case 1:
                    SetLeftTopTreeDate("Daty", "DATA", "WYDATEK");
                    break;
                case 2:
                    SetLeftTopTreeCategory("Etapy budowy", "NAZWA", "ETAP", "", "", "etapy.png", typeof(EditorEtapy));
                    break;
                case 3:
                    SetLeftTopTreeList("Rodzaje opłat", "NAZWA", "RODZAJ", "", "", "formyzaplaty.png", typeof(EditorRodzajeOplat));
                    break;
                case 4:
                    SetLeftTopTreeList("Dostawcy lub wykonawcy", "IDENTYFIKATOR", "DOSTAWCA_WYKONAWCA", "", "", "dostawcywykonawcy.png", typeof(EditorDostawcyWykonawcy));
                    break;
                case 5:
                    SetLeftTopTreeList("Formy zapłaty", "NAZWA", "PLATNOSC", "", "", "formyzaplaty.png", typeof(EditorFormyZaplaty));
                    break;
                case 6:
                    SetLeftTopTreeList("Statusy", "NAZWA", "STATUS", "", "", "statusy.png", typeof(EditorStatusy));
                    break;
            }

            switch (Settings.ReadInt("Wydatki", "LeftBottom"))
            {
                case 1:
                    SetLeftBottomTreeDate("Daty", "DATA", "WYDATEK");
                    break;
                case 2:
                    SetLeftBottomTreeCategory("Etapy budowy", "NAZWA", "ETAP", "", "", "etapy.png", typeof(EditorEtapy));
                    break;
                case 3:
                    SetLeftBottomTreeList("Rodzaje opłat", "NAZWA", "RODZAJ", "", "", "formyzaplaty.png", typeof(EditorRodzajeOplat));
                    break;
                case 4:
                    SetLeftBottomTreeList("Dostawcy lub wykonawcy", "IDENTYFIKATOR", "DOSTAWCA_WYKONAWCA", "", "", "dostawcywykonawcy.png", typeof(EditorDostawcyWykonawcy));
                    break;
                case 5:
                    SetLeftBottomTreeList("Formy zapłaty", "NAZWA", "PLATNOSC", "", "", "formyzaplaty.png", typeof(EditorFormyZaplaty));
                    break;
                case 6:
                    SetLeftBottomTreeList("Statusy", "NAZWA", "STATUS", "", "", "statusy.png", typeof(EditorStatusy));
                    break;
            }

            switch (Settings.ReadInt("Wydatki", "RightTop"))
            {
                case 1:
                    SetRightTopTreeDate("Daty", "DATA", "WYDATEK");
                    break;
                case 2:
                    SetRightTopTreeCategory("Etapy budowy", "NAZWA", "ETAP", "", "", "etapy.png", typeof(EditorEtapy));
                    break;
                case 3:
                    SetRightTopTreeList("Rodzaje opłat", "NAZWA", "RODZAJ", "", "", "formyzaplaty.png", typeof(EditorRodzajeOplat));
                    break;
                case 4:
                    SetRightTopTreeList("Dostawcy lub wykonawcy", "IDENTYFIKATOR", "DOSTAWCA_WYKONAWCA", "", "", "dostawcywykonawcy.png", typeof(EditorDostawcyWykonawcy));
                    break;
                case 5:
                    SetRightTopTreeList("Formy zapłaty", "NAZWA", "PLATNOSC", "", "", "formyzaplaty.png", typeof(EditorFormyZaplaty));
                    break;
                case 6:
                    SetRightTopTreeList("Statusy", "NAZWA", "STATUS", "", "", "statusy.png", typeof(EditorStatusy));
                    break;
            }

            switch (Settings.ReadInt("Wydatki", "RightBottom"))
            {
                case 1:
                    SetRightBottomTreeDate("Daty", "DATA", "WYDATEK");
                    break;
                case 2:
                    SetRightBottomTreeCategory("Etapy budowy", "NAZWA", "ETAP", "", "", "etapy.png", typeof(EditorEtapy));
                    break;
                case 3:
                    SetRightBottomTreeList("Rodzaje opłat", "NAZWA", "RODZAJ", "", "", "formyzaplaty.png", typeof(EditorRodzajeOplat));
                    break;
                case 4:
                    SetRightBottomTreeList("Dostawcy lub wykonawcy", "IDENTYFIKATOR", "DOSTAWCA_WYKONAWCA", "", "", "dostawcywykonawcy.png", typeof(EditorDostawcyWykonawcy));
                    break;
                case 5:
                    SetRightBottomTreeList("Formy zapłaty", "NAZWA", "PLATNOSC", "", "", "formyzaplaty.png", typeof(EditorFormyZaplaty));
                    break;
                case 6:
                    SetRightBottomTreeList("Statusy", "NAZWA", "STATUS", "", "", "statusy.png", typeof(EditorStatusy));
                    break;
            }

            AddSum("Suma wydatków" + Biblioteka.JednostkaWaluta, "KWOTA");

            SetDefaultVisible("DATA, ETAP_NAZWA, DOSTAWCA_WYKONAWCA_IDENTYFIKATOR, RODZAJ_NAZWA, KWOTA, OPIS");
        }
    }
}
