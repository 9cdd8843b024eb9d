/*
 * Edits one WYDATEK expense record. Create lays out the form fields, SetDefault may fill DATA with
 * Now, and ConditionalValidation compares the amount with the spending limit stored on the chosen
 * building stage. Lookup fields store ids such as ID_ETAP and ID_STATUS while showing a name or
 * identifier from the related table, each with a picker type for choosing it.
 */
using Galnevex.Library.Data;
using System.Data;

namespace Galnevex.InwestorBudowlany.Data
{
    public class EditorWydatki : Editor
    {
        public EditorWydatki()
        {
            TableName = "WYDATEK";
            DescriptionColumnName = "OPIS";
            ImageFileName = "wydatki.png";

            // Six columns are listed; ID_RODZAJ, OPIS and KWOTA are not among them.
            SetSaveFields("ID_ETAP, ID_DOSTAWCA_WYKONAWCA, ID_PLATNOSC, ID_STATUS, DATA, ROZLICZONY");
        }

        protected override void Create()
        {
            AddSection("Dane podstawowe");
            AddDataField("Data powstania wydatku", "DATA", EditorFieldType.Date, true);
            // The stage is chosen through the TreeEtapy type, while the other lookups below use
            // Browser types.
            AddDataField("Etap budowy", "ID_ETAP", "ID_ETAP", "NAZWA", "ETAP", "", "NAZWA", true, typeof(TreeEtapy), "ID_ETAP");
            AddDataField("Dostawca lub wykonawca", "ID_DOSTAWCA_WYKONAWCA", "ID_DOSTAWCA_WYKONAWCA", "IDENTYFIKATOR", "DOSTAWCA_WYKONAWCA", "", "IDENTYFIKATOR", true, typeof(BrowserDostawcyWykonawcy), "ID_DOSTAWCA_WYKONAWCA");
            AddDataField("Rodzaj opłaty", "ID_RODZAJ", "ID_RODZAJ", "NAZWA", "RODZAJ", "", "NAZWA", true, typeof(BrowserRodzajeOplat), "ID_RODZAJ");
            AddDataField("Forma zapłaty", "ID_PLATNOSC", "ID_PLATNOSC", "NAZWA", "PLATNOSC", "", "NAZWA", true, typeof(BrowserFormyZaplaty), "ID_PLATNOSC");
            AddDataField("Opis", "OPIS", EditorFieldType.LongText, false);
            AddDataField("Kwota" + Biblioteka.JednostkaWaluta, "KWOTA", EditorFieldType.Currency, true);
            AddDataField("Płatność rozliczona", "ROZLICZONY", EditorFieldType.Boolean, false);
            AddDataField("Status", "ID_STATUS", "ID_STATUS", "NAZWA", "STATUS", "", "NAZWA", true, typeof(BrowserStatusy), "ID_STATUS");

            AddSectionAttachments();
        }

        protected override void SetDefault()
        {
            // DATA is filled with Now only when the setting equals PodpowiadanieDat.Aktualna;
            // otherwise it is left unchanged.
            if (Settings.ReadInt("Wydatki", "PodpowiadanieDat") == PodpowiadanieDat.Aktualna)
            {
                this["DATA"].Value = Now;
            }
        }

        /// <summary>
        /// Adds no behaviour beyond the base class.
        /// </summary>
        protected override void ValueChanged(EditorField editorField)
        {
            base.ValueChanged(editorField);
        }

        /// <summary>
        /// Returns false with a question in message when the amount goes over the chosen stage's
        /// limit. With LIMIT_WYDATKOW 5000, KWOTA 6000 fails and KWOTA 5000 passes, because the
        /// test is strict. Only this expense's KWOTA is compared; the stage's other expenses are
        /// not added in.
        /// </summary>
        public override bool ConditionalValidation(out string message)
        {
            DataRow row;

            message = "";

            // Reads the stage row for the currently selected ID_ETAP.
            row = DataBase.TopSelect("*", "ETAP", DataFunctions.WhereIdentity("ETAP", this["ID_ETAP"].AsLong));

            // No check is made when no stage row is found or when its limit is zero or below.
            if (row != null && Utils.ToDecimal(row["LIMIT_WYDATKOW"]) > 0)
            {
                if (Utils.ToDecimal(this["KWOTA"].Value) > Utils.ToDecimal(row["LIMIT_WYDATKOW"]))
                {
                    message = "Ustalony limit wydatków dla etapu \"" + row["NAZWA"].ToString() + "\" to " + row["LIMIT_WYDATKOW"].ToString() + " " + Biblioteka.Waluta + ". Czy mimo to chcesz zapisać wydatek?";
                    return false;
                }
            }            

            return true;
        }
    }
}
