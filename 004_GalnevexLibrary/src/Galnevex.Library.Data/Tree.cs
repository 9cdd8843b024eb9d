using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Galnevex.Library.Data
{
    /// <summary>
    /// Drzewo (filtr przeglądarki albo samodzielny widok słownika).
    /// </summary>
    public abstract class Tree : View
    {
        private Collection<TreeElement> treeElements;
        private string filterColumnName;
        private string groupBy;
        private string selectedConditional;
        private List<string> expanded;

        public Tree()
        {
            treeElements = new Collection<TreeElement>();
            groupBy = "";
            selectedConditional = "";
            IsPrint = false;
            IsViewSummary = false;
        }

        /// <summary>
        /// Buduje elementy drzewa pod korzeniem.
        /// </summary>
        /// <param name="root">Korzeń drzewa ("Wszystkie")</param>
        protected abstract void Build(TreeElement root);

        /// <summary>
        /// Warunek WHERE dla wybranego elementu drzewa.
        /// </summary>
        protected abstract string Conditional(TreeElement treeElement);

        public override void Open()
        {
            expanded = new List<string>(Settings.ReadUserString(Name, "Expanded", "0").Split(','));
            treeElements.Clear();
            Build(AddElement("0", "Wszystkie", null, null));
            SetInformation();
            AfterOpen();
            if (OnOpen != null)
            {
                OnOpen();
            }
        }

        protected TreeElement AddElement(string id, string text, object value, TreeElement parent)
        {
            TreeElement treeElement = new TreeElement(id, text, value, parent);
            treeElement.IsExpand = expanded.Contains(id);
            treeElements.Add(treeElement);
            return treeElement;
        }

        /// <summary>
        /// Wybiera elementy drzewa: warunek jest sumą (OR) warunków elementów, korzeń wyłącza filtr.
        /// </summary>
        public void Select(IEnumerable<TreeElement> selectedTreeElements)
        {
            string conditional = "";
            foreach (TreeElement treeElement in selectedTreeElements)
            {
                if (treeElement == null || treeElement.Parent == null)
                {
                    conditional = "";
                    break;
                }
                conditional = DataFunctions.Or(conditional, Conditional(treeElement));
            }
            selectedConditional = conditional;

            if (AfterSelect != null)
            {
                AfterSelect();
            }
        }

        /// <summary>
        /// Zapisuje rozwinięte elementy drzewa.
        /// </summary>
        public override void SaveSettings()
        {
            if (DataTable == null)
            {
                return;
            }
            string ids = "";
            foreach (TreeElement treeElement in treeElements)
            {
                if (treeElement.IsExpand)
                {
                    ids += (ids.Length > 0 ? "," : "") + treeElement.Id;
                }
            }
            Settings.WriteUserString(Name, "Expanded", ids);
        }

        public override void SaveData()
        {
            SaveSettings();
        }

        /// <summary>
        /// Usuwa bieżący element drzewa.
        /// </summary>
        public override void Delete()
        {
            DataBase.DeleteCascade(TableName, Id);
            AfterDelete();
            Open();
        }

        /// <summary>
        /// Kolumna z tekstem elementów.
        /// </summary>
        public string ColumnName { get; set; }

        /// <summary>
        /// Kolumna filtrowanej tabeli wskazująca element drzewa (domyślnie identyfikator tabeli drzewa).
        /// </summary>
        public string FilterColumnName
        {
            get { return filterColumnName ?? TableName + "." + DataFunctions.Identity(TableName); }
            set { filterColumnName = value; }
        }

        public string GroupBy
        {
            get { return groupBy; }
            set { groupBy = value ?? ""; }
        }

        /// <summary>
        /// Metoda wywoływana po wybraniu elementów drzewa.
        /// </summary>
        public EventDelegate AfterSelect { get; set; }

        public Collection<TreeElement> TreeElements
        {
            get { return treeElements; }
        }

        /// <summary>
        /// Warunek WHERE dla wybranych elementów drzewa.
        /// </summary>
        public string SelectedConditional
        {
            get { return selectedConditional; }
        }
    }
}
