/*
 * Edits one ETAP row: a parent stage chosen from the same ETAP table, a name and a spending limit.
 * For new records SetDefault starts the parent at 0.
 */
using Galnevex.Library.Data;

namespace Galnevex.InwestorBudowlany.Data
{
  public class EditorEtapy : Editor
  {
    public EditorEtapy()
    {
      TableName = "ETAP";
      DescriptionColumnName = "NAZWA";
      ImageFileName = "etapy.png";

      AddSection("Dane podstawowe");
      AddDataField("Etap nadrzędny", "ID_ETAP_ID", "ID_ETAP", "NAZWA", "ETAP");
      AddDataField("Nazwa etapu budowy", "NAZWA");
      AddDataField("Limit wydatków" + Biblioteka.JednostkaWaluta, "LIMIT_WYDATKOW", EditorFieldType.Currency);

      SetSaveFields("ID_ETAP_ID"); 
    }

    protected override void SetDefault()
    {
      this["ID_ETAP_ID"].Value = 0;
    }
  
  } // class EditorEtapy

} // namespace Galnevex.InwestorBudowlany.Data
