/*
 * Builds a category hierarchy from a table whose rows point to their parent through the parent
 * identity column. Rows whose parent is not among the loaded rows become top-level branches, and
 * AddBranch recursively attaches their children. A shared set of added ids stops any row from
 * being placed twice and breaks cycles. A final pass hangs any rows still unplaced, which only
 * happens in cycles, under the root. Conditional turns a selected category into an IN condition
 * over its own id and the ids of all its descendants.
 */
using System.Collections.Generic;
using System.Data;

namespace Galnevex.Library.Data
{
    /// <summary>
    /// Drzewo kategorii: słownik hierarchiczny, rodzic w kolumnie ID_[TABELA]_ID (0 - kategoria główna).
    /// </summary>
    public class TreeCategory : Tree
    {
        protected override void Build(TreeElement root)
        {
            DataTable = DataBase.Select("*", TableName, Where, ColumnName, GroupBy);
            string identity = DataFunctions.Identity(TableName);
            string parentIdentity = DataFunctions.ParentIdentity(TableName);

            // All loaded ids are collected first, so the next loop can tell whether a row's parent
            // is present.
            HashSet<string> ids = new HashSet<string>();
            foreach (DataRow dataRow in DataTable.Rows)
            {
                ids.Add(dataRow[identity].ToString());
            }

            HashSet<string> added = new HashSet<string>();
            foreach (DataRow dataRow in DataTable.Rows)
            {
                // A parent of 0, or a parent excluded by Where, is not in the set, so the row
                // starts a top-level branch.
                if (!ids.Contains(dataRow[parentIdentity].ToString()))
                {
                    AddBranch(dataRow, root, added);
                }
            }

            // wpisy zapętlone (np. rodzic wskazuje na potomka) dołączane są do korzenia
            foreach (DataRow dataRow in DataTable.Rows)
            {
                // For example, if A points to B and B points to A, neither is top-level. Here A is
                // attached to the root, and B then follows under A.
                if (!added.Contains(dataRow[identity].ToString()))
                {
                    AddBranch(dataRow, root, added);
                }
            }
        }

        private void AddBranch(DataRow dataRow, TreeElement parent, HashSet<string> added)
        {
            string id = dataRow[DataFunctions.Identity(TableName)].ToString();
            // The id is marked before visiting children, so a child pointing back up is not
            // descended into again.
            added.Add(id);
            TreeElement treeElement = AddElement(id, dataRow[ColumnName].ToString(), dataRow, parent);
            // Children are found by scanning every row for each element, so building costs grow
            // with the square of the row count.
            foreach (DataRow child in DataTable.Rows)
            {
                if (child[DataFunctions.ParentIdentity(TableName)].ToString() == id && !added.Contains(child[DataFunctions.Identity(TableName)].ToString()))
                {
                    AddBranch(child, treeElement, added);
                }
            }
        }

        /// <summary>
        /// Warunek obejmuje wybraną kategorię i wszystkie jej podkategorie.
        /// </summary>
        protected override string Conditional(TreeElement treeElement)
        {
            string ids = "";
            foreach (TreeElement item in TreeElements)
            {
                // Walking up from each element finds those whose ancestor chain, including
                // themselves, contains the selected one.
                for (TreeElement parent = item; parent != null; parent = parent.Parent)
                {
                    if (parent == treeElement)
                    {
                        ids += (ids.Length > 0 ? ", " : "") + item.Id;
                        break;
                    }
                }
            }
            // For example, a category 5 with children 7 and 9 gives the id list 5, 7, 9.
            return DataFunctions.In(FilterColumnName, ids);
        }
    }
}
