/*
 * Filters a grid through up to four optional side trees (left/right, top/bottom) whose selected
 * conditions are joined with AND into the grid's where clause. Each Set* method places a TreeList,
 * TreeCategory or TreeDate in one slot and wires its AfterSelect to OpenGrid, so a selection in
 * any tree re-queries the grid. Open either reloads the trees first (when there is no master
 * table) or only the grid. OpenTrees holds the lockedOpen flag so the grid is queried once after
 * all trees are reopened, not once per tree. A null slot takes no part in filtering or saving.
 */
using System;
using System.Collections.ObjectModel;

namespace Galnevex.Library.Data
{
    public class Browser : Grid
    {
        /// <summary>
        /// Tree slots stay null until their Set* method runs, and on mobile devices they stay null;
        /// the IsTree* properties check this before any use.
        /// </summary>
        private Tree treeLeftTop;
        private Tree treeLeftBottom;
        private Tree treeRightTop;
        private Tree treeRightBottom;
        /// <summary>
        /// While true, OpenGrid returns without querying; OpenTrees sets it around reopening the
        /// trees, and LockedOpen exposes it to callers.
        /// </summary>
        private bool lockedOpen;

        public Browser()
        {
            this.lockedOpen = false;
            this.SetInformation();
        }

        /// <summary>
        /// Rebuilds the grid filter from every present tree, saves each tree's settings and then
        /// opens the grid; returns at once while lockedOpen is set.
        /// </summary>
        public virtual void OpenGrid()
        {
            if (this.lockedOpen)
                return;

            string where = "";

            // The first present tree needs no separator, so its bracketed condition is appended
            // directly.
            if (this.IsTreeLeftTop)
                where += DataFunctions.Bracket(this.treeLeftTop.SelectedConditional);

            if (this.IsTreeLeftBottom)
            {
                // " AND " is inserted only when something is already collected and this tree's
                // condition is non-empty, so an empty selection adds no dangling operator. For
                // example, left-top "X" and right-top "Y" give Bracket("X") + " AND " +
                // Bracket("Y").
                if (where.Length > 0 && this.treeLeftBottom.SelectedConditional.Length > 0)
                    where += " AND ";

                where += DataFunctions.Bracket(this.treeLeftBottom.SelectedConditional);
            }

            if (this.IsTreeRightTop)
            {
                if (where.Length > 0 && this.treeRightTop.SelectedConditional.Length > 0)
                    where += " AND ";

                where += DataFunctions.Bracket(this.treeRightTop.SelectedConditional);
            }

            if (this.IsTreeRightBottom)
            {
                if (where.Length > 0 && this.treeRightBottom.SelectedConditional.Length > 0)
                    where += " AND ";

                where += DataFunctions.Bracket(this.treeRightBottom.SelectedConditional);
            }

            // The filter is set before base.Open so that the grid's query uses it.
            this.SetWhere(12, where);

            if (this.IsTreeLeftTop)
                this.treeLeftTop.SaveSettings();

            if (this.IsTreeLeftBottom)
                this.treeLeftBottom.SaveSettings();

            if (this.IsTreeRightTop)
                this.treeRightTop.SaveSettings();

            if (this.IsTreeRightBottom)
                this.treeRightBottom.SaveSettings();

            base.Open();
        }

        /// <summary>
        /// Opens every present tree while the lock is held, so any AfterSelect callback that
        /// reaches OpenGrid during tree loading returns early. The lock is then released and
        /// OpenGrid runs once with the final selections. If a tree's Open throws, the flag is left
        /// true and OpenGrid does nothing until LockedOpen is set back to false.
        /// </summary>
        public virtual void OpenTrees()
        {
            this.lockedOpen = true;

            if (this.IsTreeLeftTop)
                this.treeLeftTop.Open();

            if (this.IsTreeLeftBottom)
                this.treeLeftBottom.Open();

            if (this.IsTreeRightTop)
                this.treeRightTop.Open();

            if (this.IsTreeRightBottom)
                this.treeRightBottom.Open();

            this.lockedOpen = false;

            this.OpenGrid();
        }

        /// <summary>
        /// Without a master table the trees are reloaded before the grid. With one, only the grid
        /// is reopened and the trees keep their current selection. SetInformation runs afterwards
        /// in both cases.
        /// </summary>
        public override void Open()
        {
            if (this.MasterTableName == null || this.MasterTableName.Length == 0)
                this.OpenTrees();
            else
                this.OpenGrid();

            this.SetInformation();
        }
        
        /// <summary>
        /// Each AddColumn overload forwards its arguments to the matching Grid overload.
        /// </summary>
        public override void AddColumn(string columnName)
        {
            base.AddColumn(columnName);
        }

        public override void AddColumn(string caption, string columnName, GridColumnType gridColumnType = GridColumnType.Text, bool visibleDesktop = true, double widthDesktop = 0, bool visibleCompact = true, double widthCompact = 0)
        {
            base.AddColumn(caption, columnName, gridColumnType, visibleDesktop, widthDesktop, visibleCompact, widthCompact);
        }

        public override void AddColumn(string caption, string columnName, string joinTableName, GridColumnType gridColumnType = GridColumnType.Text, bool visibleDesktop = true, double widthDesktop = 0, bool visibleCompact = true, double widthCompact = 0)
        {
            base.AddColumn(caption, columnName, joinTableName, gridColumnType, visibleDesktop, widthDesktop, visibleCompact, widthCompact);
        }

        public override void AddColumn(int a, string caption, string sql, string columnName, GridColumnType gridColumnType = GridColumnType.Text, bool visibleDesktop = true, double widthDesktop = 0, bool visibleCompact = true, double widthCompact = 0)
        {
            base.AddColumn(0, caption, sql, columnName, gridColumnType, visibleDesktop, widthDesktop, visibleCompact, widthCompact);
        }

        public override void AddColumn(string caption, string columnName, Collection<DataFieldListItem> dataFieldListItems, bool visibleDesktop = true, double widthDesktop = 0, bool visibleCompact = true, double widthCompact = 0)
        {
            base.AddColumn(caption, columnName, dataFieldListItems, visibleDesktop, widthDesktop, visibleCompact, widthCompact);
        }
        
        /// <summary>
        /// Copies the configuration into a freshly constructed tree and returns the same instance.
        /// A null imageFileName keeps whatever image the tree already has. The where argument goes
        /// to the tree's own SetWhere, and afterSelect becomes the callback run on selection.
        /// </summary>
        private Tree CreateTree(Tree tree, string title, string columnName, string tableName, string where, string groupBy, string imageFileName, Type editor, EventDelegate afterSelect)
        {
            tree.ColumnName = columnName;
            tree.TableName = tableName;
            tree.Editor = editor;
            tree.SetWhere(14, where);
            tree.GroupBy = groupBy;
            tree.AfterSelect = afterSelect;
            tree.Title = title;

            if (imageFileName != null)
                tree.ImageFileName = imageFileName;

            return tree;
        }

        /// <summary>
        /// On a mobile device this returns null and leaves the slot as it was. Otherwise any tree
        /// already in the left-top slot is replaced. The tree name is built from the browser's Name
        /// at call time, so a Name of "Orders" gives "Orders.LeftTopTreeList"; set Name before
        /// calling.
        /// </summary>
        public TreeList SetLeftTopTreeList(string title, string columnName, string tableName, string where = null, string groupBy = null, string imageFileName = null, Type editor = null)
        {
            if (Device.IsMobile)
                return null;

            this.treeLeftTop = this.CreateTree(new TreeList(), title, columnName, tableName, where, groupBy, imageFileName, editor, this.OpenGrid);
            this.treeLeftTop.Name = this.Name + ".LeftTopTreeList";
            
            return this.treeLeftTop as TreeList;
        }

        /// <summary>
        /// Same rules as SetLeftTopTreeList, applied to the left-bottom slot.
        /// </summary>
        public TreeList SetLeftBottomTreeList(string title, string columnName, string tableName, string where = null, string groupBy = null, string imageFileName = null, Type editor = null)
        {
            if (Device.IsMobile)
                return null;

            this.treeLeftBottom = this.CreateTree(new TreeList(), title, columnName, tableName, where, groupBy, imageFileName, editor, this.OpenGrid);
            this.treeLeftBottom.Name = this.Name + ".LeftBottomTreeList";

            return this.treeLeftBottom as TreeList;
        }

        public TreeList SetRightTopTreeList(string title, string columnName, string tableName, string where = null, string groupBy = null, string imageFileName = null, Type editor = null)
        {
            if (Device.IsMobile)
                return null;

            this.treeRightTop = this.CreateTree(new TreeList(), title, columnName, tableName, where, groupBy, imageFileName, editor, this.OpenGrid);
            this.treeRightTop.Name = this.Name + ".RightTopTreeList";

            return this.treeRightTop as TreeList;
        }

        public TreeList SetRightBottomTreeList(string title, string columnName, string tableName, string where = null, string groupBy = null, string imageFileName = null, Type editor = null)
        {
            if (Device.IsMobile)
                return null;

            this.treeRightBottom = this.CreateTree(new TreeList(), title, columnName, tableName, where, groupBy, imageFileName, editor, this.OpenGrid);
            this.treeRightBottom.Name = this.Name + ".RightBottomTreeList";

            return this.treeRightBottom as TreeList;
        }

        /// <summary>
        /// The TreeCategory variants follow the same rules as the TreeList ones and differ only in
        /// tree type and name suffix.
        /// </summary>
        public TreeCategory SetLeftTopTreeCategory(string title, string columnName, string tableName, string where = null, string groupBy = null, string imageFileName = null, Type editor = null)
        {
            if (Device.IsMobile)
                return null;

            this.treeLeftTop = this.CreateTree(new TreeCategory(), title, columnName, tableName, where, groupBy, imageFileName, editor, this.OpenGrid);
            this.treeLeftTop.Name = this.Name + ".LeftTopTreeCategory";

            return this.treeLeftTop as TreeCategory;
        }

        public TreeCategory SetLeftBottomTreeCategory(string title, string columnName, string tableName, string where = null, string groupBy = null, string imageFileName = null, Type editor = null)
        {
            if (Device.IsMobile)
                return null;

            this.treeLeftBottom = this.CreateTree(new TreeCategory(), title, columnName, tableName, where, groupBy, imageFileName, editor, this.OpenGrid);
            this.treeLeftBottom.Name = this.Name + ".LeftBottomTreeCategory";

            return this.treeLeftBottom as TreeCategory;
        }

        public TreeCategory SetRightTopTreeCategory(string title, string columnName, string tableName, string where = null, string groupBy = null, string imageFileName = null, Type editor = null)
        {
            if (Device.IsMobile)
                return null;

            this.treeRightTop = this.CreateTree(new TreeCategory(), title, columnName, tableName, where, groupBy, imageFileName, editor, this.OpenGrid);
            this.treeRightTop.Name = this.Name + ".RightTopTreeCategory";

            return this.treeRightTop as TreeCategory;
        }

        public TreeCategory SetRightBottomTreeCategory(string title, string columnName, string tableName, string where = null, string groupBy = null, string imageFileName = null, Type editor = null)
        {
            if (Device.IsMobile)
                return null;

            this.treeRightBottom = this.CreateTree(new TreeCategory(), title, columnName, tableName, where, groupBy, imageFileName, editor, this.OpenGrid);
            this.treeRightBottom.Name = this.Name + ".RightBottomTreeCategory";

            return this.treeRightBottom as TreeCategory;
        }

        /// <summary>
        /// The TreeDate variants always use the calendar.png image and no editor; callers cannot
        /// supply either.
        /// </summary>
        public TreeDate SetLeftTopTreeDate(string title, string columnName, string tableName, string where = null, string groupBy = null)
        {
            if (Device.IsMobile)
                return null;

            this.treeLeftTop = this.CreateTree(new TreeDate(), title, columnName, tableName, where, groupBy, "calendar.png", null, this.OpenGrid);
            this.treeLeftTop.Name = this.Name + ".LeftTopTreeDate";

            return this.treeLeftTop as TreeDate;
        }

        public TreeDate SetLeftBottomTreeDate(string title, string columnName, string tableName, string where = null, string groupBy = null)
        {
            if (Device.IsMobile)
                return null;

            this.treeLeftBottom = this.CreateTree(new TreeDate(), title, columnName, tableName, where, groupBy, "calendar.png", null, this.OpenGrid);
            this.treeLeftBottom.Name = this.Name + ".LeftBottomTreeDate";

            return this.treeLeftBottom as TreeDate;
        }

        public TreeDate SetRightTopTreeDate(string title, string columnName, string tableName, string where = null, string groupBy = null)
        {
            if (Device.IsMobile)
                return null;

            this.treeRightTop = this.CreateTree(new TreeDate(), title, columnName, tableName, where, groupBy, "calendar.png", null, this.OpenGrid);
            this.treeRightTop.Name = this.Name + ".RightTopTreeDate";

            return this.treeRightTop as TreeDate;
        }

        public TreeDate SetRightBottomTreeDate(string title, string columnName, string tableName, string where = null, string groupBy = null)
        {
            if (Device.IsMobile)
                return null;

            this.treeRightBottom = this.CreateTree(new TreeDate(), title, columnName, tableName, where, groupBy, "calendar.png", null, this.OpenGrid);
            this.treeRightBottom.Name = this.Name + ".RightBottomTreeDate";

            return this.treeRightBottom as TreeDate;
        }

        /// <summary>
        /// Public access to the lock; setting it true suppresses grid refreshes from tree
        /// selections until it is cleared.
        /// </summary>
        public bool LockedOpen
        {
            get { return this.lockedOpen; }
            set { this.lockedOpen = value; }
        }

        /// <summary>
        /// The slot getters return null for unused slots, so check the matching IsTree* property
        /// first.
        /// </summary>
        public Tree TreeLeftTop
        {
            get { return this.treeLeftTop; }
        }

        public Tree TreeLeftBottom
        {
            get { return this.treeLeftBottom; }
        }

        public Tree TreeRightTop
        {
            get { return this.treeRightTop; }
        }

        public Tree TreeRightBottom
        {
            get { return this.treeRightBottom; }
        }

        public bool IsTreeLeftTop
        {
            get { return this.treeLeftTop != null; }
        }

        public bool IsTreeLeftBottom
        {
            get { return this.treeLeftBottom != null; }
        }

        public bool IsTreeRightTop
        {
            get { return this.treeRightTop != null; }
        }

        public bool IsTreeRightBottom
        {
            get { return this.treeRightBottom != null; }
        }
    }
}
