/*
 * Editor for one _VIEW_COLUMN row, with visibility always and width only outside Details mode.
 * After saving it reloads the shared GridColumns cache so grids read the new values.
 */
using System;

namespace Galnevex.Library.Data {

  public class GridGridPreferencesColumnEditor : Editor {

    public GridGridPreferencesColumnEditor(EditorGridPreferencesMode editorGridSettingsMode) : base() {
      TableName = "_VIEW_COLUMN";
      DescriptionColumnName = "CAPTION";
      AddSection("Dane podstawowe");
      AddDataField("Widoczność", "VISIBLE", EditorFieldType.Boolean);
      if (editorGridSettingsMode != EditorGridPreferencesMode.Details)
        AddDataField("Szerokość", "WIDTH", EditorFieldType.Float, true);
    }

    protected override void SaveData() {
      base.SaveData();
      GridColumns.RefreshSettings();
    }

  }

}
