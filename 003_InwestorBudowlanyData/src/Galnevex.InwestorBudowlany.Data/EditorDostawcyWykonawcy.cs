/*
 * Edits one DOSTAWCA_WYKONAWCA row, with NAZWA as the record's description, a basic data section,
 * contact fields and a spending limit. Entering a NIP fetches company data through REST and fills
 * the name, address and contact fields. Entering a postcode fills the city.
 */
using System;
using Galnevex.Library.Data;
using Galnevex.Library.WebServices;

namespace Galnevex.InwestorBudowlany.Data
{
  public class EditorDostawcyWykonawcy : Editor
  {
    public EditorDostawcyWykonawcy()
    {
      TableName = "DOSTAWCA_WYKONAWCA";
      DescriptionColumnName = "NAZWA";
      ImageFileName = "dostawcywykonawcy.png";

      AddSection("Dane podstawowe");
      AddDataField("Identyfikator", "IDENTYFIKATOR", true);
      AddDataField("NIP", "NIP");
      AddDataField("Nazwa firmy lub imię i nazwisko", "NAZWA");
      AddDataField("Ulica, nr budynku, nr lokalu", "ADRES");
      AddDataField("Kod pocztowy", "KOD", EditorFieldType.PostCode);
      AddDataField("Miejscowość", "MIEJSCOWOSC", EditorFieldType.City);
      AddDataField("Numer konta", "KONTO", EditorFieldType.IBAN);

      AddSeparator("Dane kontaktowe");
      AddDataField("Telefon", "TELEFON");
      AddDataField("E-mail", "EMAIL", EditorFieldType.EMail);
      AddDataField("www", "WWW");

      AddSeparator(" ");
      AddDataField("Limit wydatków" + Biblioteka.JednostkaWaluta, "LIMIT_WYDATKOW", EditorFieldType.Currency);
    }

    protected override void ValueChanged(EditorField editorField)
    {
      base.ValueChanged(editorField);

      // Column names here are the table columns given to AddDataField, not the captions shown to
      // the user.
      if (editorField.ColumnName == "NIP")
      {
        REST REST = new REST();
        Company Company = REST.Company(editorField.Value.ToString());
        
        if (Company != null)
        {
          // The identifier is copied from the company name only when it is blank or whitespace, so
          // an identifier the user set is kept. NAZWA and the other fields are overwritten on
          // every match.
          if (this["IDENTYFIKATOR"].AsString.Trim() == "")
            this["IDENTYFIKATOR"].Value = Company.Nazwa; 
          this["NAZWA"].Value = Company.Nazwa;
          this["ADRES"].Value = Company.Adres;
          this["KOD"].Value = Company.KodPocztowy;
          this["MIEJSCOWOSC"].Value = Company.Poczta;
          this["TELEFON"].Value = Company.Telefon1;
          this["EMAIL"].Value = Company.Email;
          this["WWW"].Value = Company.www;
        }
      }
      else if (editorField.ColumnName == "KOD")
      {
        REST REST = new REST();
        PostCode Code = REST.PostCode(editorField.Value.ToString());

        // A postcode with no match leaves the city unchanged.
        if (Code != null)
          this["MIEJSCOWOSC"].Value = Code.City;
      }
    }
  
  } // class EditorDostawcyWykonawcy

} // namespace Galnevex.InwestorBudowlany.Data
