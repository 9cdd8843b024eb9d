/*
 * Edits one RODZAJ row; like EditorFormyZaplaty, it adds its single name field in the Create
 * override rather than in the constructor.
 */
using Galnevex.Library.Data;

namespace Galnevex.InwestorBudowlany.Data
{
  public class EditorRodzajeOplat : Editor
  {
    public EditorRodzajeOplat()
    {
      TableName = "RODZAJ";
      DescriptionColumnName = "NAZWA";
      ImageFileName = "rodzajeoplat.png";
    }

    protected override void Create()
    {
      AddSection("Dane podstawowe");
      AddDataField("Nazwa rodzaju opłaty", "NAZWA", true);
    }
  
  } // class EditorRodzajeOplat

} // namespace Galnevex.InwestorBudowlany.Data
