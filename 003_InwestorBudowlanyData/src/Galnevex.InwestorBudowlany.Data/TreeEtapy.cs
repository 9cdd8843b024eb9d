/*
 * Shows the ETAP stages as a category tree labelled by NAZWA, with name and spending limit as
 * details, EditorEtapy for editing and an expense grid preview.
 */
using Galnevex.Library.Data;

namespace Galnevex.InwestorBudowlany.Data
{
  public class TreeEtapy : TreeCategory
  {
    public TreeEtapy()
    {
      TableName = "ETAP";
      ColumnName = "NAZWA";
      Title = "Etapy budowy";
      ImageFileName = "etapy.png";
      Editor = typeof(EditorEtapy);

      AddDetail("Nazwa etapu", "NAZWA");
      AddDetail("Limit wydatków" + Biblioteka.JednostkaWaluta, "LIMIT_WYDATKOW", GridColumnType.Currency);

      AddGridPreview(new BrowserWydatki(), "");
    }
  
  } // class TreeEtapy

} // namespace Galnevex.InwestorBudowlany.Data
