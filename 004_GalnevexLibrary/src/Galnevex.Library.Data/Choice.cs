/*
 * Holds the options of one selection as titled sections of id/text items. Sections are filled from
 * a query, from a DataFieldListItem collection, or one item at a time with AddChoice. The current
 * Id starts from Settings under section "Choice", keyed by the column name, and SaveSettings
 * writes it back there. When nothing was stored, the first item added by either filling AddSection
 * becomes the Id. OneChoiceId lets callers detect when only a single option exists.
 */
using System;
using System.Collections.ObjectModel;
using System.Data;

namespace Galnevex.Library.Data
{
    public class Choice
    {
        private Collection<ChoiceSection> sections;
        /// <summary>
        /// Target of AddChoice: the section most recently created. AddSection calls that create
        /// nothing leave it pointing at the previous section.
        /// </summary>
        private ChoiceSection lastChoiceSection;
        private string title;
        private string columnName;
        private string imageFileName;
        /// <summary>
        /// A value of 0 means no choice is known yet, so the first filled item replaces it.
        /// </summary>
        private long identity;
        private Type viewMore;

        public Choice(string title, string columnName, string imageFileName, Type viewMore)
        {
            this.sections = new Collection<ChoiceSection>();
            this.title = title;
            this.columnName = columnName;
            this.imageFileName = imageFileName;
            this.viewMore = viewMore;
            this.identity = Settings.ReadLong("Choice", columnName, 0);
        }

        public void AddSection(string title)
        {
            this.lastChoiceSection = new ChoiceSection(title);
            this.sections.Add(this.lastChoiceSection);
        }

        /// <summary>
        /// Column 0 is read as the id and column 1 as the text, so fields must list them in that
        /// order, e.g. "ID, NAME". An empty result creates no section.
        /// </summary>
        public void AddSection(string title, string fields, string tableName, string where = "", string orderBy = "")
        {
            DataTable dataTable = DataBase.Select(fields, tableName, where, orderBy, "");

            if (dataTable.Rows.Count == 0)
                return;

            this.lastChoiceSection = new ChoiceSection(title);
            this.sections.Add(this.lastChoiceSection);

            foreach (DataRow dataRow in dataTable.Rows)
            {
                if (this.identity == 0)
                    this.identity = Utils.ToLong(dataRow[0]);
                
                this.lastChoiceSection.Add(Utils.ToLong(dataRow[0]), dataRow[1].ToString());
            }
        }

        public void AddSection(string title, Collection<DataFieldListItem> dataFieldListItems)
        {
            if (dataFieldListItems.Count == 0)
                return;

            this.lastChoiceSection = new ChoiceSection(title);
            this.sections.Add(this.lastChoiceSection);

            foreach (DataFieldListItem dataFieldListItem in dataFieldListItems)
            {
                if (this.identity == 0)
                    this.identity = dataFieldListItem.Id;

                this.lastChoiceSection.Add(dataFieldListItem.Id, dataFieldListItem.Value);
            }
        }

        /// <summary>
        /// Needs a section created earlier; before any AddSection the target is null and the call
        /// throws.
        /// </summary>
        public void AddChoice(long id, string text)
        {
            this.lastChoiceSection.Add(id, text);
        }

        public void SaveSettings()
        {
            Settings.WriteLong("Choice", this.columnName, this.Id);
        }

        public Collection<ChoiceSection> Sections
        {
            get { return this.sections; }
        }

        public long Id
        {
            get { return this.identity; }
            set { this.identity = value; }
        }

        public string Title
        {
            get { return this.title; }
        }

        public string ColumnName
        {
            get { return this.columnName; }
        }

        public string ImageFileName
        {
            get { return this.imageFileName; }
        }

        public bool IsViewMore
        {
            get { return this.viewMore != null; }
        }

        public Type ViewMore
        {
            get { return this.viewMore; }
        }

        public bool IsChoice
        {
            get { return this.sections.Count > 0; }
        }

        /// <summary>
        /// Returns the id only when there is exactly one section holding exactly one item.
        /// Otherwise it returns -1, including when there are no sections.
        /// </summary>
        public long OneChoiceId
        {
            get
            {
                if (this.sections.Count == 1 && this.sections[0].DataFieldListItems.Count == 1)
                    return this.sections[0].DataFieldListItems[0].Id;
                else
                    return -1;
            }
        }
    }

    public class ChoiceSection
    {
        private Collection<DataFieldListItem> dataFieldListItems;
        private string title;

        public ChoiceSection(string title)
        {
            this.dataFieldListItems = new Collection<DataFieldListItem>();
            this.title = title;
        }

        /// <summary>
        /// The id is stored in the item in its decimal string form.
        /// </summary>
        public DataFieldListItem Add(long id, string text)
        {
            DataFieldListItem dataFieldListItem = new DataFieldListItem(id.ToString(), text);
            this.dataFieldListItems.Add(dataFieldListItem);

            return dataFieldListItem;
        }

        public Collection<DataFieldListItem> DataFieldListItems
        {
            get { return this.dataFieldListItems; }
        }

        public string Title
        {
            get { return this.title; }
        }
    }
}
