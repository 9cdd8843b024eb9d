/*
 * Edits one PLATNOSC row; unlike EditorEtapy, it adds its single name field in the Create override
 * rather than in the constructor.
 */
using Galnevex.Library.Data;

namespace Galnevex.InwestorBudowlany.Data
{
  public class EditorFormyZaplaty : Editor
  {
    public EditorFormyZaplaty()
    {
      TableName = "PLATNOSC";
      DescriptionColumnName = "NAZWA";
      ImageFileName = "formyzaplaty.png"; 
    }

    protected override void Create()
    {
      AddSection("Dane podstawowe");
      AddDataField("Nazwa formy zapłaty", "NAZWA", true);
    }
  
  } // class EditorFormyZaplaty

} // namespace Galnevex.InwestorBudowlany.Data
