/*
 * Lists every dictionary row as a direct child of the root, ordered by the text column. A selected
 * element filters by its single id.
 */
using System.Data;

namespace Galnevex.Library.Data
{
    /// <summary>
    /// Drzewo z listą wpisów słownika.
    /// </summary>
    public class TreeList : Tree
    {
        protected override void Build(TreeElement root)
        {
            DataTable = DataBase.Select("*", TableName, Where, ColumnName, GroupBy);
            foreach (DataRow dataRow in DataTable.Rows)
            {
                AddElement(dataRow[DataFunctions.Identity(TableName)].ToString(), dataRow[ColumnName].ToString(), dataRow, root);
            }
        }

        protected override string Conditional(TreeElement treeElement)
        {
            return DataFunctions.In(FilterColumnName, treeElement.Id);
        }
    }
}
