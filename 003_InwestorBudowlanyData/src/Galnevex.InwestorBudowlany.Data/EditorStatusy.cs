/*
 * Edits one STATUS row, with its single name field added in the Create override and NAZWA used as
 * the record description.
 */
using Galnevex.Library.Data;

namespace Galnevex.InwestorBudowlany.Data
{
  public class EditorStatusy : Editor
  {
    public EditorStatusy()
    {
      TableName = "STATUS";
      DescriptionColumnName = "NAZWA";
      ImageFileName = "statusy.png"; 
    }

    protected override void Create()
    {
      AddSection("Dane podstawowe");
      AddDataField("Nazwa statusu", "NAZWA", true);
    }
  
  } // class EditorStatusy

} // namespace Galnevex.InwestorBudowlany.Data
