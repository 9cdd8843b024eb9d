/*
 * Sets up an Editor for the _REMINDER table with DESCRIPTION as the description column, one
 * section holding the DATE, DESCRIPTION and ENABLED fields, and SetDefault filling DATE with Now.
 */
namespace Galnevex.Library.Data
{
    public class EditorReminder : Editor
    {
        public EditorReminder()
        {
            TableName = "_REMINDER";
            DescriptionColumnName = "DESCRIPTION";
            ImageFileName = "przypomnienia.png";
            AddSection("Dane podstawowe");
            AddDataField("Data przypomnienia", "DATE", EditorFieldType.Date, true, 0, "", null);
            AddDataField("Treść przypomnienia", "DESCRIPTION", EditorFieldType.LongText, true, 0, "", null);
            AddDataField("Aktywne", "ENABLED", EditorFieldType.Boolean, false, 0, "", null);
        }
        protected override void SetDefault()
        {
            this["DATE"].Value = Now;
        }

    }
}
