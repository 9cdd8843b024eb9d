/*
 * Sets up a grid over the _REMINDER table that shows each reminder's date, text and active flag,
 * and opens entries in EditorReminder for editing.
 */
namespace Galnevex.Library.Data
{
    /// <summary>
    /// Lista przypomnień (tabela _REMINDER) edytowanych w EditorReminder
    /// </summary>
    public class BrowserReminder : Browser
    {
        public BrowserReminder()
            : base()
        {
            TableName = "_REMINDER";

            Title = "Przypomnienia";
            ImageFileName = "przypomnienia.png";

            Editor = typeof(EditorReminder);

            AddColumn("Data przypomnienia", "DATE", GridColumnType.Date);
            AddColumn("Treść przypomnienia", "DESCRIPTION", GridColumnType.LongText);
            AddColumn("Aktywne", "ENABLED", GridColumnType.Boolean);
        }
    }
}
