/*
 * Dialog for editing one saved grid view. It edits a _VIEW row and embeds a GridGridPreferences
 * list of that view's column rows, built from the given GridColumns. Which sections it shows
 * depends on the mode passed in.
 */
namespace Galnevex.Library.Data {
  public class EditorGridPreferences : Editor {

    GridGridPreferences gridGridPreferences;
    EditorGridPreferencesMode editorGridPreferencesMode;
    GridColumns gridColumns;

    public EditorGridPreferences(EditorGridPreferencesMode editorGridPreferencesMode, GridColumns gridColumns) : base() {
      TableName = "_VIEW";
      ImageFileName = "windowpreferences.png";
      this.editorGridPreferencesMode = editorGridPreferencesMode;
      this.gridColumns = gridColumns;
    }

    protected override void Create() {

      gridGridPreferences = new GridGridPreferences(editorGridPreferencesMode, gridColumns);
      // Details mode shows the list alone as the fields section. Other modes show it as the
      // columns section, and only Grid mode adds the sort section.
      if (editorGridPreferencesMode == EditorGridPreferencesMode.Details)
        AddSection("Pola", gridGridPreferences, false);
      else {
        AddSection("Kolumny", gridGridPreferences, false);
        if (editorGridPreferencesMode == EditorGridPreferencesMode.Grid) {
          AddSection("Sortowanie");
          // Lookup of this view's _VIEW_COLUMN rows by CAPTION in DISPLAY_INDEX order. It stores
          // the chosen ID__VIEW_COLUMN in ID__VIEW_COLUMN_SORT, the id that
          // GridColumns.LoadSettings matches to pick the sort column.
          AddDataField("Kolumna sortująca", "ID__VIEW_COLUMN_SORT", "ID__VIEW_COLUMN", "CAPTION", "_VIEW_COLUMN", DataFunctions.WhereEquals("ID__VIEW", Id), "DISPLAY_INDEX");
          AddDataField("Kierunek sortowania", "SORT_DESCENDING", new GridSortDirection());
        }
      }

    }

    public override string Title {
      get { return "Widok"; }
    }

  }


}
