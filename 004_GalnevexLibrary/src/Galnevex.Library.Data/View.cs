using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.IO;
using Galnevex.Library.Printer;

namespace Galnevex.Library.Data
{
    /// <summary>
    /// Widok danych (bazowy dla tabel i drzew): tabela, warunki, opcje, wydruki, szczegóły, uprawnienia i zaznaczenie.
    /// </summary>
    public abstract class View : Base
    {
        private string tableName;
        private string masterTableName;
        private long filterId;
        private long identity;
        private SortedDictionary<int, string> wheres;
        private Options options;
        private PrintItems printItems;
        private GridColumns details;
        private GridPreview preview;
        private GridInformations informations;
        private Collection<DataRow> selectedRows;
        private bool isInsert;
        private bool isUpdate;

        public View()
        {
            wheres = new SortedDictionary<int, string>();
            options = new Options();
            printItems = new PrintItems();
            // Name is read once here, so a later change of Name does not rename the details
            // columns.
            details = new GridColumns { Name = Name + ".Details" };
            preview = new GridPreview();
            informations = new GridInformations();
            selectedRows = new Collection<DataRow>();
            VisibleRows = new Collection<DataRow>();
            isInsert = true;
            isUpdate = true;
            IsDelete = true;
            IsPrint = true;
            IsPaste = true;
            IsSelectAll = true;
            IsSettings = true;
            IsViewSummary = true;
            FileName = "";
            SQL = "";
            SubTitle = "";
        }

        /// <summary>
        /// Otwiera widok (pobiera dane).
        /// </summary>
        public abstract void Open();

        /// <summary>
        /// Metoda wywoływana po otwarciu danych, przed zdarzeniem OnOpen.
        /// </summary>
        protected virtual void AfterOpen()
        {
        }

        public virtual void LoadSettings()
        {
        }

        public virtual void SaveSettings()
        {
        }

        /// <summary>
        /// Zapamiętuje stan widoku przed ponownym otwarciem po zmianie danych.
        /// </summary>
        public virtual void SaveData()
        {
        }

        /// <summary>
        /// Tworzy wydruk widoku.
        /// </summary>
        /// <param name="printManager">Manager druku</param>
        public virtual void CreatePrint(PrintManager printManager)
        {
        }

        /// <summary>
        /// Metoda wywoływana po wysłaniu wydruku pocztą e-mail.
        /// </summary>
        public virtual void AfterSendMail()
        {
        }

        /// <summary>
        /// Usuwa zaznaczone wpisy (wraz z wpisami tabel podrzędnych).
        /// </summary>
        public virtual void Delete()
        {
            // All selected rows are deleted in one transaction, so a failure on any row rolls back
            // the rows already deleted and rethrows. An empty selection still begins and commits a
            // transaction, then reopens the view.
            DataBase.BeginTransaction();
            try
            {
                foreach (DataRow dataRow in SelectedRows)
                {
                    // Each row's key column is named by DataFunctions.Identity for TableName, so
                    // SelectedRows must hold rows of this view's table.
                    DataBase.DeleteCascade(TableName, Utils.ToLong(dataRow[DataFunctions.Identity(TableName)]));
                }
            }
            catch
            {
                DataBase.Rollback();
                throw;
            }
            // The commit comes only after every row has been deleted. AfterDelete runs before
            // Open, so overrides still see the old selection and data.
            DataBase.Commit();
            AfterDelete();
            Open();
        }

        public virtual void AfterDelete()
        {
        }

        public virtual void AfterPaste(long id)
        {
        }

        /// <summary>
        /// Ponownie otwiera widok zachowując bieżący wpis (np. po wydruku).
        /// </summary>
        public void SynchronizeOpen()
        {
            // Open may change Id, so the current entry is kept and restored after reloading.
            long id = Id;
            Open();
            Id = id;
        }

        public void Copy()
        {
            Clipboard.Copy(TableName, Id);
        }

        public void Cut()
        {
            Clipboard.Cut(TableName, Id);
        }

        public void Paste()
        {
            long id = Clipboard.Paste(TableName, MasterTableName, FilterId);
            // A result of zero or less means nothing was pasted; the view is then left as it is.
            // Id is set before AfterPaste and Open so both see the pasted entry.
            if (id > 0)
            {
                Id = id;
                AfterPaste(id);
                Open();
            }
        }

        /// <summary>
        /// Ustawia warunek WHERE w podanym miejscu; wszystkie niepuste warunki są łączone przez AND.
        /// </summary>
        /// <param name="index">Numer miejsca warunku</param>
        /// <param name="where">Warunek</param>
        public void SetWhere(int index, string where)
        {
            // Setting the same index again replaces that condition, and null is stored as an empty
            // string.
            wheres[index] = where ?? "";
        }

        public void SetWhere(GridWhere gridWhere, string where)
        {
            SetWhere((int)gridWhere, where);
        }

        /// <summary>
        /// Warunek WHERE złożony ze wszystkich ustawionych warunków.
        /// </summary>
        public string Where
        {
            get
            {
                string where = "";
                // SortedDictionary yields conditions in ascending index order, so the combined
                // text always follows slot order, not call order. With no conditions the result is
                // an empty string.
                foreach (string item in wheres.Values)
                {
                    where = DataFunctions.And(where, DataFunctions.Bracket(item));
                }
                return where;
            }
        }

        public Option AddOption(Type type, OptionActions optionActions, string caption, string imageFileName, string description, string shortCut, string toolTip = "", bool isContext = false)
        {
            return AddOption(new Option(type, optionActions, caption, imageFileName, description, shortCut, toolTip, isContext));
        }

        public Option AddOption(EventHandler onClick, string caption, string imageFileName, string description, string shortCut, string toolTip = "", bool isContext = false)
        {
            return AddOption(new Option(onClick, caption, imageFileName, description, shortCut, toolTip, isContext));
        }

        public Option AddOption(Options options, string caption, string imageFileName, string description, string shortCut, string toolTip = "", bool isContext = false)
        {
            return AddOption(new Option(options, caption, imageFileName, description, shortCut, toolTip, isContext));
        }

        private Option AddOption(Option option)
        {
            option.Parent = this;
            options.Add(option);
            return option;
        }

        /// <summary>
        /// Dodaje wydruk do listy wydruków widoku.
        /// </summary>
        /// <param name="title">Tytuł wydruku</param>
        /// <param name="createPrint">Metoda tworząca wydruk</param>
        /// <param name="mainPrint">Określa, czy to główny wydruk widoku</param>
        public PrintItem AddPrint(string title, PrintDelegate createPrint, bool mainPrint)
        {
            PrintItem printItem = new PrintItem(title, createPrint) { PrintModule = this };
            printItems.Add(printItem);
            if (mainPrint)
            {
                // Each call with mainPrint true replaces the previous main print, so the last one
                // wins.
                printItems.MainPrint = printItem;
            }
            return printItem;
        }

        public void AddPrintSeparator()
        {
            // A null entry marks the separator, so code that iterates PrintItems has to allow null
            // items.
            printItems.Add(null);
        }

        public void AddDetail(string caption, string columnName, GridColumnType gridColumnType = GridColumnType.Text, bool visibleDesktop = true, bool visibleCompact = true)
        {
            details.Add(new GridColumn(caption, columnName, gridColumnType, visibleDesktop, 0, visibleCompact, 0));
        }

        public void AddDetail(string caption, string columnName, string joinTableName, GridColumnType gridColumnType, bool visibleDesktop, bool visibleCompact)
        {
            details.Add(new GridColumn(caption, columnName, joinTableName, gridColumnType, visibleDesktop, 0, visibleCompact, 0));
        }

        public void AddDetail(int a, string caption, string sql, string columnName, GridColumnType gridColumnType, bool visibleDesktop, bool visibleCompact)
        {
            details.Add(new GridColumn(0, caption, sql, columnName, gridColumnType, visibleDesktop, 0, visibleCompact, 0));
        }

        public void AddDetail(string caption, string columnName, Collection<DataFieldListItem> dataFieldListItems, bool visibleDesktop, bool visibleCompact)
        {
            details.Add(new GridColumn(caption, columnName, dataFieldListItems, visibleDesktop, 0, visibleCompact, 0));
        }

        /// <summary>
        /// Dodaje tabelę podglądu wpisów powiązanych z bieżącym wpisem widoku.
        /// </summary>
        /// <param name="grid">Tabela podglądu</param>
        /// <param name="title">Tytuł zakładki podglądu (pusty - tytuł tabeli)</param>
        public void AddGridPreview(Grid grid, string title = "")
        {
            // The grid's own MasterTableName is overwritten with this view's table.
            grid.MasterTableName = TableName;
            // An empty title leaves the grid's own title unchanged.
            if (title != "")
            {
                grid.Title = title;
            }
            preview.Add(grid);
        }

        /// <summary>
        /// Dodaje podgląd załączników bieżącego wpisu widoku.
        /// </summary>
        /// <param name="title">Tytuł zakładki podglądu (pusty - "Załączniki")</param>
        public void AddGridPreviewAttachments(string title = "")
        {
            GridAttachment gridAttachment = new GridAttachment();
            if (title != "")
            {
                gridAttachment.Title = title;
            }
            preview.Add(gridAttachment);
        }

        /// <summary>
        /// Ustawia standardowe informacje widoku (identyfikator otwartej bazy danych).
        /// </summary>
        public virtual void SetInformation()
        {
            // The information is set only when a database list exists and one database is open.
            // Otherwise nothing is set and OnInformation is not raised.
            if (DataBaseManager.DataBaseItems != null && DataBaseManager.CurrentDataBase != null)
            {
                SetInformation("Identyfikator " + DataBaseManager.GetSingularDataName(2, true), DataBaseManager.CurrentDataBase.Name, DataBaseManager.ImageFileName);
            }
        }

        public void SetInformation(string text, string value, string imageFileName = "")
        {
            informations.Set(text, value, imageFileName);
            // OnInformation is raised after every single Set, not once per batch.
            if (OnInformation != null)
            {
                OnInformation();
            }
        }

        /// <summary>
        /// Wartość kolumny wiersza sformatowana według typu kolumny.
        /// </summary>
        /// <param name="dataRow">Wiersz danych</param>
        /// <param name="aliasName">Alias kolumny</param>
        public string RowValueAsString(DataRow dataRow, string aliasName)
        {
            object value = dataRow[aliasName];
            GridColumn gridColumn = details[aliasName];
            // DBNull and aliases that have no detail column return plain ToString. For DBNull this
            // is an empty string.
            if (value == DBNull.Value || gridColumn == null)
            {
                return value.ToString();
            }

            switch (gridColumn.GridColumnType)
            {
                case GridColumnType.Currency:
                    return Utils.ToCurrencyString(value);
                case GridColumnType.Date:
                    return Utils.ToDateString(value);
                case GridColumnType.Time:
                    return Utils.ToTimeString(value);
                case GridColumnType.DateTime:
                    return Utils.ToDateTimeString(value);
                case GridColumnType.Boolean:
                    // Boolean columns are shown in Polish ("Tak"/"Nie"), not as True/False.
                    return Utils.ToBool(value) ? "Tak" : "Nie";
                case GridColumnType.List:
                    foreach (DataFieldListItem dataFieldListItem in gridColumn.DataFieldListItems)
                    {
                        if (dataFieldListItem.Key == value.ToString())
                        {
                            return dataFieldListItem.Value;
                        }
                    }
                    // A list value whose key has no matching item falls through and is shown as
                    // the raw key.
                    break;
            }

            return value.ToString();
        }

        /// <summary>
        /// Metoda wywoływana po zmianie zaznaczonych wierszy.
        /// </summary>
        protected virtual void SelectionChanged()
        {
        }

        public string TableName
        {
            get { return tableName; }
            set { tableName = value; }
        }

        /// <summary>
        /// Tabela nadrzędna; gdy ustawiona, widok pokazuje wpisy wpisu nadrzędnego o identyfikatorze FilterId.
        /// </summary>
        public string MasterTableName
        {
            get { return masterTableName; }
            set { masterTableName = value; }
        }

        public long FilterId
        {
            get { return filterId; }
            set
            {
                filterId = value;
                // The filter condition is added only if MasterTableName is already set. Set
                // MasterTableName before FilterId, or the filter is not applied.
                if (masterTableName != null && masterTableName != "")
                {
                    // This uses the GridWhere.Filter slot, so each new FilterId replaces the
                    // previous filter instead of adding to it.
                    SetWhere(GridWhere.Filter, tableName + "." + DataFunctions.WhereIdentity(masterTableName, filterId));
                }
            }
        }

        /// <summary>
        /// Identyfikator bieżącego wpisu.
        /// </summary>
        public long Id
        {
            get { return identity; }
            set { identity = value; }
        }

        /// <summary>
        /// Bieżący wiersz danych (o identyfikatorze Id).
        /// </summary>
        public DataRow Row
        {
            get
            {
                // This is null until data is loaded. Count returns 0 in the same case.
                if (DataTable == null)
                {
                    return null;
                }
                return DataFunctions.Search(DataTable, DataFunctions.Identity(TableName), Id);
            }
        }

        public Collection<DataRow> SelectedRows
        {
            get { return selectedRows; }
            set
            {
                // SelectionChanged is raised only when the whole collection is replaced. Adding or
                // removing items in the current collection does not raise it.
                selectedRows = value;
                SelectionChanged();
            }
        }

        /// <summary>
        /// Identyfikatory zaznaczonych wierszy oddzielone przecinkami.
        /// </summary>
        public string SelectedRowsIds
        {
            get
            {
                string ids = "";
                foreach (DataRow dataRow in selectedRows)
                {
                    // For rows with identities 3 and 7 this gives "3, 7". With no selection it
                    // gives an empty string.
                    ids += (ids.Length > 0 ? ", " : "") + dataRow[DataFunctions.Identity(TableName)].ToString();
                }
                return ids;
            }
        }

        public int SelectedCount
        {
            get { return selectedRows.Count; }
        }

        public Collection<DataRow> VisibleRows { get; set; }

        public int Count
        {
            get { return DataTable == null ? 0 : DataTable.Rows.Count; }
        }

        public DataTable DataTable { get; set; }

        public Stream Stream { get; set; }

        public string FileName { get; set; }

        public string SQL { get; set; }

        public virtual string SubTitle { get; set; }

        /// <summary>
        /// Typ edytora wpisów widoku.
        /// </summary>
        public Type Editor { get; set; }

        public string ImageFileName { get; set; }

        public int Width { get; set; }

        public int Height { get; set; }

        public EventDelegate OnOpen { get; set; }

        public EventDelegate OnInformation { get; set; }

        public Options Options
        {
            get { return options; }
        }

        public PrintItems PrintItems
        {
            get { return printItems; }
        }

        public GridColumns Details
        {
            get { return details; }
        }

        public GridPreview Preview
        {
            get { return preview; }
        }

        public GridInformations Informations
        {
            get { return informations; }
        }

        /// <summary>
        /// Dodawanie wpisów (wymaga edytora).
        /// </summary>
        public bool IsInsert
        {
            // This is false whenever Editor is null, whatever value was set.
            get { return isInsert && Editor != null; }
            set { isInsert = value; }
        }

        /// <summary>
        /// Zmiana wpisów (wymaga edytora).
        /// </summary>
        public bool IsUpdate
        {
            get { return isUpdate && Editor != null; }
            set { isUpdate = value; }
        }

        public bool IsDelete { get; set; }

        public bool IsPrint { get; set; }

        public bool IsPaste { get; set; }

        public bool IsSelectAll { get; set; }

        public bool IsSettings { get; set; }

        public bool IsViewSummary { get; set; }
    }
}
