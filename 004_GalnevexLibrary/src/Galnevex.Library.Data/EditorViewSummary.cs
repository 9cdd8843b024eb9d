/*
 * Builds a read-only summary for the rows selected in the given grid. It shows the row count, then
 * for each visible numeric column a section with sum, average, minimum and maximum. Each value is
 * a disabled, currency-formatted text field. Commit only marks the editor as committed; nothing is
 * written back.
 */
using System;
using System.Data;

namespace Galnevex.Library.Data
{
    /// <summary>
    /// Podsumowanie wartości kolumn liczbowych w zaznaczonych wierszach tabeli.
    /// </summary>
    public class EditorViewSummary : Editor
    {
        private readonly Grid grid;

        /// <summary>
        /// Konstruktor
        /// </summary>
        /// <param name="grid">Tabela z zaznaczonymi wierszami</param>
        public EditorViewSummary(Grid grid)
        {
            this.grid = grid;
            Title = "podsumowanie wartości";
            ImageFileName = "calculator.png";
        }

        protected override void Create()
        {
            EditorSection editorSection = new EditorSection("Zaznaczone wiersze");
            AddSection(editorSection);
            AddSummaryField(editorSection, "Liczba wierszy", "COUNT", grid.SelectedRows.Count.ToString());
            // With no selected rows only the count is shown, and this early return also keeps the
            // average from dividing by zero.
            if (grid.SelectedRows.Count == 0)
            {
                return;
            }

            foreach (GridColumn gridColumn in grid.GridColumns)
            {
                if (!gridColumn.Visible || !gridColumn.IsNumeric)
                {
                    continue;
                }

                decimal sum = 0;
                // Starting at the opposite extremes lets the first value replace both min and max.
                // For values 10, 20 and 60: sum 90, average 30, min 10, max 60.
                decimal min = decimal.MaxValue;
                decimal max = decimal.MinValue;
                foreach (DataRow dataRow in grid.SelectedRows)
                {
                    decimal value = Utils.ToDecimal(dataRow[gridColumn.AliasName]);
                    sum = sum + value;
                    min = Math.Min(min, value);
                    max = Math.Max(max, value);
                }

                editorSection = new EditorSection(gridColumn.Caption);
                AddSection(editorSection);
                // Field names are the column alias plus a suffix, so fields stay distinct across
                // columns.
                AddSummaryField(editorSection, "Suma", gridColumn.AliasName + ".SUM", Utils.ToCurrencyString(sum));
                AddSummaryField(editorSection, "Średnia", gridColumn.AliasName + ".AVG", Utils.ToCurrencyString(sum / grid.SelectedRows.Count));
                AddSummaryField(editorSection, "Najmniejsza", gridColumn.AliasName + ".MIN", Utils.ToCurrencyString(min));
                AddSummaryField(editorSection, "Największa", gridColumn.AliasName + ".MAX", Utils.ToCurrencyString(max));
            }
        }

        /// <summary>
        /// Podsumowanie tylko się ogląda, nie ma czego zapisywać.
        /// </summary>
        public override void Commit()
        {
            EditorMode = EditorMode.Commited;
        }

        private void AddSummaryField(EditorSection editorSection, string caption, string columnName, string value)
        {
            EditorField editorField = editorSection.AddDataField(caption, columnName, EditorFieldType.String);
            editorField.Value = value;
            // The field is disabled so the computed value cannot be edited.
            editorField.Enabled = false;
        }
    }
}
