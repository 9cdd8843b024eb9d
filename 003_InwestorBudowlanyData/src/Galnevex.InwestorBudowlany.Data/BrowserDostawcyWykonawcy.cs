/*
 * Sets up a grid browser over the DOSTAWCA_WYKONAWCA table. It binds the table, title, icon and
 * editor type, declares the columns with their captions, attaches an expense preview grid and
 * picks which columns start visible.
 */
using Galnevex.Library.Data;

namespace Galnevex.InwestorBudowlany.Data
{
  public class BrowserDostawcyWykonawcy : Browser
  {
    public BrowserDostawcyWykonawcy()
    {
      TableName = "DOSTAWCA_WYKONAWCA"; 
      Title = "Dostawcy i wykonawcy";
      ImageFileName = "dostawcywykonawcy.png";
      Editor = typeof(EditorDostawcyWykonawcy);

      AddColumn("Identyfikator", "IDENTYFIKATOR");
      AddColumn("NIP", "NIP");
      AddColumn("Nazwa firmy lub imię i nazwisko", "NAZWA");
      AddColumn("Ulica, nr budynku, nr lokalu", "ADRES");
      AddColumn("Kod pocztowy", "KOD");
      AddColumn("Miejscowość", "MIEJSCOWOSC");
      AddColumn("Numer konta", "KONTO");
      AddColumn("Telefon", "TELEFON");
      AddColumn("E-mail", "EMAIL");
      AddColumn("www", "WWW");
      // The caption takes its currency unit from Biblioteka.JednostkaWaluta when the constructor
      // runs, so with the default setting it reads "Limit wydatków [zł]".
      AddColumn("Limit wydatków" + Biblioteka.JednostkaWaluta, "LIMIT_WYDATKOW", GridColumnType.Currency);

      AddGridPreview(new BrowserWydatki(), "");

      SetDefaultVisible("IDENTYFIKATOR, NAZWA, MIEJSCOWOSC, TELEFON");
    }
  
  } // class BrowserDostawcyWykonawcy

} // namespace Galnevex.InwestorBudowlany.Data
