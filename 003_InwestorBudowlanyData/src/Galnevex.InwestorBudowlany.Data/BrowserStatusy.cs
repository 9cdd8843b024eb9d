/*
 * Sets up a browser over the STATUS table with one name column, EditorStatusy as editor and an
 * expense grid preview.
 */
using Galnevex.Library.Data;

namespace Galnevex.InwestorBudowlany.Data
{
  public class BrowserStatusy : Browser
  {
    public BrowserStatusy()
    {
      TableName = "STATUS";
      Title = "Statusy";
      ImageFileName = "statusy.png";
      Editor = typeof(EditorStatusy);

      AddColumn("Nazwa", "NAZWA");

      AddGridPreview(new BrowserWydatki(), "");
    }
  
  } // class BrowserStatusy

} // namespace Galnevex.InwestorBudowlany.Data
