/*
 * Builds the settings form for investor details and user preferences, with each field bound to a
 * settings section and key. The four filter-tree fields offer the choices of DrzewaFiltrow, and
 * the date-hint field offers those of PodpowiadanieDat. When the NIP or postcode field changes,
 * ValueChanged looks the value up through REST and fills the related fields, so one entry can
 * complete the address block.
 */
using Galnevex.Library.Data;
using Galnevex.Library.WebServices;

namespace Galnevex.InwestorBudowlany.Data
{
  public class ConfigurationBudzetDomowy : Configuration
  {
    public ConfigurationBudzetDomowy()
    {
      AddSection("Dane inwestora");
      AddDataField("NIP", "DaneFirmy", "NIP", EditorFieldType.CompanyNIP, false);
      AddDataField("Pełna nazwa firmy (lub imię i nazwisko)", "DaneFirmy", "Nazwa");
      AddDataField("Ulica, nr budynku, nr lokalu", "DaneFirmy", "Adres");
      AddDataField("Kod pocztowy", "DaneFirmy", "KodPocztowy", EditorFieldType.PostCode, false);
      AddDataField("Miejscowość", "DaneFirmy", "Miejscowosc", EditorFieldType.City, false);

      AddSeparator("Dane kontaktowe");
      AddDataField("Telefon", "DaneFirmy", "Telefon");
      AddDataField("E-mail", "Main", "Email", EditorFieldType.EMail);
      AddDataField("www", "DaneFirmy", "www");

      AddSection("Preferencje użytkownika");
      AddDataField("Waluta", "Aplikacja", "Waluta");
      AddDataField("Drzewo filtrów lewe górne", "Wydatki", "LeftTop", new DrzewaFiltrow());
      AddDataField("Drzewo filtrów lewe dolne", "Wydatki", "LeftBottom", new DrzewaFiltrow());
      AddDataField("Drzewo filtrów prawe górne", "Wydatki", "RightTop", new DrzewaFiltrow());
      AddDataField("Drzewo filtrów prawe dolne", "Wydatki", "RightBottom", new DrzewaFiltrow());
      AddDataField("Sposób podpowiedzi dat", "Wydatki", "PodpowiadanieDat", new PodpowiadanieDat());
    }

    protected override void ValueChanged(EditorField editorField)
    {
      // Fields are addressed as section and key joined by a dot, so the field added with
      // "DaneFirmy" and "NIP" is matched here as "DaneFirmy.NIP", and the e-mail field as
      // "Main.Email".
      base.ValueChanged(editorField); 

      if (editorField.ColumnName == "DaneFirmy.NIP")
      {
        REST REST = new REST();
        Company Company = REST.Company(editorField.Value.ToString());

        // A null result leaves every field as entered. A match overwrites name, address, postcode,
        // city, phone, e-mail and www, including values the user already typed.
        if (Company != null)
        {
          this["DaneFirmy.Nazwa"].Value = Company.Nazwa;
          this["DaneFirmy.Adres"].Value = Company.Adres;
          this["DaneFirmy.KodPocztowy"].Value = Company.KodPocztowy;
          this["DaneFirmy.Miejscowosc"].Value = Company.Poczta;
          this["DaneFirmy.Telefon"].Value = Company.Telefon1;
          this["Main.Email"].Value = Company.Email;
          this["DaneFirmy.www"].Value = Company.www;
        } 
      }
      else if (editorField.ColumnName == "DaneFirmy.KodPocztowy")
      {
        REST REST = new REST();
        PostCode Code = REST.PostCode(editorField.Value.ToString());

        // Only the city is filled from a postcode match; a null lookup changes nothing.
        if (Code != null)
        {
          this["DaneFirmy.Miejscowosc"].Value = Code.City;
        } 
      }
    } 
  
  } // class ConfigurationBudzetDomowy 

} // namespace Galnevex.InwestorBudowlany.Data
