/*
 * Refresh rebuilds a two-column list view from the current row of viewManager.View, adding one
 * caption and value item for each detail column that can be shown, and then sizes both columns to
 * fit their text. When the view has no current row the list is left empty.
 */
using Galnevex.Library.Data;
using System;
using System.Data;
using System.Windows.Forms;
using View = Galnevex.Library.Data.View;

namespace Galnevex.WinForms
{
    /// <summary>
    /// Panel szczegółów: pola (Details) bieżącego wpisu widoku jako lista "nazwa - wartość".
    /// </summary>
    public class ListViewDetailsManager
    {
        private readonly ViewManager viewManager;
        private readonly ListView listView;

        public ListViewDetailsManager(ViewManager viewManager, ListView listView)
        {
            this.viewManager = viewManager;
            this.listView = listView;
        }

        public void Refresh()
        {
            View view = viewManager.View;
            DataRow dataRow = view.Row;

            listView.BeginUpdate();
            listView.Items.Clear();
            int captionWidth = 0;
            int valueWidth = 0;
            if (dataRow != null)
            {
                foreach (GridColumn gridColumn in view.Details)
                {
                    // Skips columns that are not visible, columns of type Hidden, and details
                    // whose alias is not a column of the row's table.
                    if (!gridColumn.Visible || gridColumn.GridColumnType == GridColumnType.Hidden || !dataRow.Table.Columns.Contains(gridColumn.AliasName))
                        continue;

                    // "\r\n" is replaced first so that a Windows line break turns into one space
                    // rather than two, and every value stays on one line.
                    string value = view.RowValueAsString(dataRow, gridColumn.AliasName).Replace("\r\n", " ").Replace("\r", " ").Replace("\n", " ");
                    listView.Items.Add(gridColumn.Caption).SubItems.Add(value);
                    captionWidth = Math.Max(captionWidth, TextRenderer.MeasureText(gridColumn.Caption, listView.Font).Width);
                    valueWidth = Math.Max(valueWidth, TextRenderer.MeasureText(value, listView.Font).Width);
                }
            }
            listView.Columns[0].Width = captionWidth + Schemas.Scale(16);
            // The value column takes the larger of its widest text plus padding and the width left
            // over, so it fills the client area. For example, with a client width of 400, a
            // caption column of 120 and a widest value of 150, the column gets max(150 + padding,
            // 280).
            listView.Columns[1].Width = Math.Max(valueWidth + Schemas.Scale(16), listView.ClientSize.Width - listView.Columns[0].Width);
            listView.EndUpdate();
        }
    }
}
