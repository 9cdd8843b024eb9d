/*
 * Sets up a browser over the RODZAJ table with one name column, EditorRodzajeOplat as its editor
 * and an expense grid preview attached.
 */
using Galnevex.Library.Data;

namespace Galnevex.InwestorBudowlany.Data
{
  public class BrowserRodzajeOplat : Browser
  {
    public BrowserRodzajeOplat()
    {
      TableName = "RODZAJ";
      Title = "Rodzaje opłat";
      ImageFileName = "rodzajeoplat.png";
      Editor = typeof(EditorRodzajeOplat);

      AddColumn("Nazwa", "NAZWA");

      AddGridPreview(new BrowserWydatki(), "");
    }
  
  } // class BrowserRodzajeOplat

} // namespace Galnevex.InwestorBudowlany.Data
