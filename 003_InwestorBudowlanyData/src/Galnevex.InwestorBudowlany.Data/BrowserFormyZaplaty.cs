/*
 * Sets up a browser over the PLATNOSC table with one name column, EditorFormyZaplaty as its editor
 * and an expense grid preview attached.
 */
using Galnevex.Library.Data;

namespace Galnevex.InwestorBudowlany.Data
{
  public class BrowserFormyZaplaty : Browser
  {
    public BrowserFormyZaplaty()
    {
      TableName = "PLATNOSC";
      Title = "Formy zapłaty";
      ImageFileName = "formyzaplaty.png";
      Editor = typeof(EditorFormyZaplaty);

      AddColumn("Nazwa", "NAZWA");

      AddGridPreview(new BrowserWydatki(), "");
    }
  
  } // class BrowserFormyZaplaty

} // namespace Galnevex.InwestorBudowlany.Data
