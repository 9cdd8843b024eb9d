using System.Collections.ObjectModel;
using System.Data;
using System;
using System.Text.RegularExpressions;
using System.IO;

namespace Galnevex.Library.Data
{
    /// <summary>
    /// Widok wpisu danych w formularzu.
    /// </summary>
    public class Editor : Base
    {
        private Collection<EditorSection> editorSections;
        private Choice choice;
        /// <summary>
        /// Three sections besides the visible ones. lastEditorSection receives every AddDataField
        /// and AddSeparator call, and stays null until the first AddSection. tempEditorSection
        /// holds field values before and during Create. hiddenEditorSection holds fields for row
        /// columns that have no visible field; these are created on demand once isCreated is true.
        /// </summary>
        private EditorSection lastEditorSection;
        private EditorSection hiddenEditorSection;
        private EditorSection tempEditorSection;
        private string tableName;
        private string descriptionColumnName;
        private long identity;
        private DataRow dataRow;
        private EditorMode editorMode;
        private bool modified;
        private string imageFileName;
        private string title;
        private string saveFields;
        private bool isCreated;
        private long identityLink;
        private View ownerView;
        private string autoActionFieldName;

        public Editor()
        {
            editorSections = new Collection<EditorSection>();
            hiddenEditorSection = new EditorSection("Hidden fields");
            tempEditorSection = new EditorSection("Temp fields");
            title = "";
            saveFields = "";
            isCreated = false;
            autoActionFieldName = "";
            identityLink = 0;
        }

        /// <summary>
        /// Zainicjuj dodawanie i edycję nowego wpisu w dialogu.
        /// </summary>
        protected virtual void Create()
        {
        }

        /// <summary>
        /// Zainicjuj wybory końcowego wyniku dialogowego.
        /// </summary>
        public virtual void CreateChoice()
        {
        }

        /// <summary>
        /// Add section to editor.
        /// </summary>
        /// <param name="editorSection">Editor section, instance of EditorSection</param>
        public void AddSection(EditorSection editorSection)
        {
            lastEditorSection = editorSection;
            editorSections.Add(editorSection);
        }

        /// <summary>
        /// Add new section to editor. If section alredy exist, go to existing section.
        /// </summary>
        /// <param name="caption">Nagłówek dla nowej sekcji</param>
        public void AddSection(string caption)
        {
            // A repeated caption selects the existing section instead of adding a second one, so
            // later AddDataField calls append to it. The grid overload always adds a new section,
            // even when the caption repeats.
            foreach (EditorSection item in editorSections)
            {
                if (item.Caption == caption)
                {
                    lastEditorSection = item;
                    return;
                }
            }
            lastEditorSection = new EditorSection(caption);
            editorSections.Add(lastEditorSection);
        }

        /// <summary>
        /// Add section for grid to editor.
        /// </summary>
        /// <param name="caption">Caption for grid section.</param>
        /// <param name="grid">Instanse of Grid</param>
        /// <param name="required">If true, at least one row in grid required</param>
        public void AddSection(string caption, Grid grid, bool required = false)
        {
            lastEditorSection = new EditorSection(caption, grid, required);
            editorSections.Add(lastEditorSection);
        }

        /// <summary>
        /// Add section for grid attachments
        /// </summary>
        public void AddSectionAttachments()
        {
            // On mobile no attachment section is added and lastEditorSection does not change.
            // Later AddDataField calls therefore go to the previous section.
            if (Device.IsMobile)
            {
                return;
            }
            AddSection("Załączniki", new GridAttachment());
        }

        /// <summary>
        /// Dodaj sekcję na pola atrybutów dynamicznych.
        /// </summary>
        public void AddAttributes()
        {
            AddSection("Pola dodatkowe");
        }

        /// <summary>
        /// Dodaj pole danych do ostatnio utworzonej sekcji.
        /// </summary>
        /// <param name="editorField">Instancja pola edytora</param>
        public void AddDataField(EditorField editorField)
        {
            // This needs an earlier AddSection, because lastEditorSection is null until then.
            lastEditorSection.AddDataField(editorField);
        }

        /// <summary>
        /// Dodaj pole danych do ostatnio utworzonej sekcji.
        /// </summary>
        /// <param name="caption">Etykieta pola w edytorze.</param>
        /// <param name="columnName">Nazwa kolumny w tabeli.</param>
        /// <param name="editorFieldType">Jedna z możliwości listy Fields.</param>
        /// <param name="required">Jeżeli true, wpisanie wartości pola jest wymagane.</param>
        /// <param name="maxLength">Jeżeli większe od zera to wartość reprezentuje maksymalną ilość znaków do wpisania przez operatora.</param>
        /// <param name="pattern">Wyrażenie regularne wymuszające format wpisywanych danych. Tylko podczas ręcznego wpisywania.</param>
        /// <param name="defaultValue">Opcjonalna wartość ustawiana na początku edycji wartości pola. To jest TYLKO wartość domyślna, niemodyfikowana podczas edycji.</param>
        public void AddDataField(string caption, string columnName, EditorFieldType editorFieldType, bool required = false, int maxLength = 0, string pattern = "", object defaultValue = null)
        {
            // Internal adds no visible field. It only hooks the editor's ValueChanged to the field
            // for that column. While Create runs, that field is the temp field, and CopyTempToData
            // carries the handler over.
            if (editorFieldType == EditorFieldType.Internal)
            {
                this[columnName].ValueChanged = ValueChanged;
                return;
            }
            this.lastEditorSection.AddDataField(caption, columnName, editorFieldType, required, maxLength, pattern, defaultValue);
        }

        /// <summary>
        /// Dodaj pole tekstowe do ostatnio utworzonej sekcji.
        /// </summary>
        /// <param name="caption">Etykieta pola w edytorze.</param>
        /// <param name="columnName">Nazwa kolumny w tabeli.</param>
        /// <param name="required">Jeżeli true, wpisanie wartości pola jest wymagane.</param>
        public void AddDataField(string caption, string columnName, bool required = false)
        {
            AddDataField(caption, columnName, EditorFieldType.String, required);
        }

        /// <summary>
        /// Dodaj pole danych do ostatnio utworzonej sekcji.
        /// </summary>
        /// <param name="caption">Etykieta pola w edytorze, tytuł przycisku otwierającego dialog wyboru.</param>
        /// <param name="columnName">Nazwa kolumny w tabeli.</param>
        /// <param name="dictionary">Typ słownika otwierany w dialogu przez przycisk.</param>
        /// <param name="dictionaryField">Pole słownika zapisywane do kolumny w tabeli.</param>
        /// <param name="editorFieldType">Typ widgetu w rozumieniu Field.</param>
        /// <param name="required">Jeżeli true, wpisanie wartości pola jest wymagane.</param>
        public void AddDataField(string caption, string columnName, Type dictionary, string dictionaryField, EditorFieldType editorFieldType = EditorFieldType.Button, bool required = false)
        {
            this.lastEditorSection.AddDataField(caption, columnName, dictionary, dictionaryField, editorFieldType, required);
        }

        /// <summary>
        /// Dodaj pole danych do ostatnio utworzonej sekcji.
        /// </summary>
        /// <param name="caption">Etykieta pola w edytorze.</param>
        /// <param name="columnName">Nazwa kolumny w tabeli.</param>
        /// <param name="fieldListKey">Nazwa kolumny w tabeli z Combo używana jako klucz.</param>
        /// <param name="fieldListText">Ciąg rozdzielanych przecinakami nazw kolumn zwracanych z Combo jako wyświetlany tekst.</param>
        /// <param name="tableList">Nazwa tabeli z Combo.</param>
        /// <param name="whereList">Opcjonalny warunek WHERE dla Combo.</param>
        /// <param name="orderByList">Opcjonalny warunek ORDER BY dla Combo.</param>
        /// <param name="required">Jeżeli true, wpisanie wartości pola jest wymagane.</param>
        /// <param name="dictionary">Nieobowiązkowy słownik edycji.</param>
        /// <param name="dictionaryField">Pole słownika.</param>
        /// <param name="isEditable">Jeżeli true, w dialogu można wpisywać ręcznie wartości.</param>
        public void AddDataField(string caption, string columnName,
            string fieldListKey, string fieldListText, string tableList, string whereList = "",
            string orderByList = "", bool required = false, Type dictionary = null, string dictionaryField = "", bool isEditable = false)
        {
            this.lastEditorSection.AddDataField(
                caption, columnName, fieldListKey, fieldListText, tableList,
                whereList, orderByList, required, dictionary, dictionaryField, isEditable);
        }

        /// <summary>
        /// Dodaj pole danych do ostatnio utworzonej sekcji.
        /// </summary>
        /// <param name="caption">Etykieta pola w edytorze.</param>
        /// <param name="columnName">Nazwa kolumny w tabeli.</param>
        /// <param name="dataFieldListItems">Lista wartości specyficznych.</param>
        /// <param name="required">Jeżeli true, wpisanie wartości pola jest wymagane.</param>
        /// <param name="defaultValue">Opcjonalna wartość ustawiana na początku edycji wartości pola. To jest TYLKO wartość domyślna, niemodyfikowana podczas edycji.</param>
        public void AddDataField(string caption, string columnName, Collection<DataFieldListItem> dataFieldListItems, bool required = false, object defaultValue = null)
        {
            this.lastEditorSection.AddDataField(caption, columnName, dataFieldListItems, required, defaultValue);
        }

        /// <summary>
        /// Dodaj pole danych do ostatnio utworzonej sekcji.
        /// </summary>
        /// <param name="caption">Etykieta pola w edytorze.</param>
        /// <param name="columnName">Nazwa kolumny w tabeli.</param>
        /// <param name="items">Lista elementów listy rozwijanej.</param>
        /// <param name="required">Jeżeli true, wpisanie wartości pola jest wymagane.</param>
        /// <param name="defaultValue">Opcjonalna wartość ustawiana na początku edycji wartości pola. To jest TYLKO wartość domyślna, niemodyfikowana podczas edycji.</param>
        public void AddDataField(string caption, string columnName, string[] items, bool required = false, object defaultValue = null)
        {
            this.lastEditorSection.AddDataField(caption, columnName, items, required, defaultValue);
        }

        /// <summary>
        /// Dodaj separator w ostatnio utworzonej sekcji z etykietą.
        /// </summary>
        public void AddSeparator(string caption)
        {
            this.lastEditorSection.AddSeparator(caption);
        }

        /// <summary>
        /// Ustaw nazwy pól, których wartości są zapamiętywane podczas zapisywania nowego wpisu.
        /// </summary>
        /// <param name="saveFields">Nazwy oddzielone przecinkami.</param>
        public void SetSaveFields(string saveFields)
        {
            this.saveFields = saveFields;
        }

        /// <summary>
        /// Ustaw wybory końcowego wyniku dialogowego przekazywanego wywołującemu dialog.
        /// Za jego pomocą można przekazać referencję do dalszych obliczeń.
        /// Przykładem jest wybór/dodanie kontrahenta w dialogu nowej sprzedaży, która przy zatwierdzaniu wymaga id kontrahenta.
        /// </summary>
        public void SetChoice(string title, string columnName, string imageFileName, Type viewMore = null)
        {
            this.choice = new Choice(title, columnName, imageFileName, viewMore);
        }

        /// <summary>
        /// Dodaj sekcję wyboru.
        /// </summary>
        /// <param name="title">Tytuł sekcji</param>
        public void AddChoiceSection(string title)
        {
            // This uses the object built by SetChoice, so SetChoice must come first. The same
            // applies to AddChoiceOption.
            this.choice.AddSection(title);
        }

        /// <summary>
        /// Dodaj sekcję wyboru.
        /// </summary>
        /// <param name="title">Tytuł sekcji</param>
        /// <param name="fields">Nazwy pól (id, nazwa, icon) rozdzielone przecinkami</param>
        /// <param name="tableName">Nazwa tabeli</param>
        /// <param name="where">Warunek where</param>
        /// <param name="orderBy">Kolumny sortowania rozdzielone przecinkami</param>
        public void AddChoiceSection(string title, string fields, string tableName, string where = "", string orderBy = "")
        {
            this.choice.AddSection(title, fields, tableName, where, orderBy);
        }

        /// <summary>
        /// Dodaj sekcję wyboru.
        /// </summary>
        /// <param name="title">Tytuł sekcji</param>
        /// <param name="dataFieldListItems">Lista wartości specyficznych.</param>
        public void AddChoiceSection(string title, Collection<DataFieldListItem> dataFieldListItems)
        {
            this.choice.AddSection(title, dataFieldListItems);
        }

        /// <summary>
        /// Dodaj opcję do wyboru ustawionego za pomocą SetChoice().
        /// </summary>
        public void AddChoiceOption(long id, string text)
        {
            this.choice.AddChoice(id, text);

        }

        /// <summary>
        /// Otwórz plik do wczytania.
        /// </summary>
        /// <param name="columnName">Nazwa pola edytora zawierającego ścieżkę do otwieranego pliku</param>
        public virtual void OpenFile(string columnName)
        {
        }

        /// <summary>
        /// Załaduj zawartość pliku do pola edytora.
        /// </summary>
        /// <param name="columnName">Nazwa pola edytora</param>
        /// <param name="fileName">Ścieżka do pliku</param>
        public virtual void LoadFromFile(string columnName, string fileName)
        {
        }

        /// <summary>
        /// Zapisz zawartość pola edytora do pliku.
        /// </summary>
        /// <param name="columnName">Nazwa pola edytora</param>
        /// <param name="fileName">Ścieżka do pliku</param>
        public virtual void SaveToFile(string columnName, string fileName)
        {
        }

        /// <summary>
        /// Ustaw na wszystkie sekcje modelu, te na których jest to potrzebne, identyfikator wpisu.
        /// </summary>
        private void SetIdentityInSections()
        {
            // Grids are bound to the entry only when it has an identifier of 1 or more, and Open
            // never calls this. Attachment grids get the fixed master name "KEY" instead of the
            // entry's table name.
            if (identity < 1)
            {
                return;
            }
            foreach (EditorSection editorSection in this.Sections)
            {
                if (editorSection.Grid != null)
                {
                    if (editorSection.Grid.Attachments)
                    {
                        editorSection.Grid.MasterTableName = "KEY";
                    }
                    else
                    {
                        editorSection.Grid.MasterTableName = this.TableName;
                    }
                    editorSection.Grid.FilterId = Id;
                }
            }
        }

        /// <summary>
        /// Instrukcje uruchamiane przed otwarciem wyboru.
        /// </summary>
        public virtual void BeforeChoice()
        {
        }

        /// <summary>
        /// Ustaw domyślne wartości edytowanego wpisu.
        /// </summary>
        protected virtual void SetDefault()
        {
        }

        /// <summary>
        /// Ustaw domyślne wartości edytowanego wpisu powiązanego.
        /// </summary>
        protected virtual void SetDefaultLink()
        {
        }

        /// <summary>
        /// Wariant zdarzenia, który wykonuje się przy każdej zmianie w polu edycyjnym.
        /// </summary>
        protected virtual void ValueChanged(EditorField editorField)
        {
            // Field edits set Modified only here, so an override that skips this base call leaves
            // Modified unchanged by edits.
            this.modified = true;
        }

        /// <summary>
        /// Ustaw wszystkim polom przypisanie zdarzenia wykonywanego, gdy zmieni się ich wartość.
        /// </summary>
        private void SetChangeNotify()
        {
            // This replaces any handler on visible fields, while hidden fields keep theirs. It is
            // called after loading, so the load itself leaves Modified false.
            foreach (EditorField editorField in this.Fields)
            {
                editorField.ValueChanged = ValueChanged;
            }
            modified = false;
        }

        /// <summary>
        /// Załaduj wszystkie grid'i w edytorze danymi.
        /// </summary>
        protected virtual void LoadData()
        {
        }

        /// <summary>
        /// Domyślne wartości pól z tabeli skopiuj do pól pomocniczych, jeżeli nie istnieją wcześniej utworzone wprost.
        /// </summary>
        private void CopyDataRowToTemp()
        {
            // This runs while isCreated is false, so FieldExist and the indexer both work on the
            // temp section. Temp fields that already exist keep their values. Every other column
            // gets a temp field holding its row value.
            if (dataRow == null)
            {
                return;
            }
            foreach (DataColumn column in dataRow.Table.Columns)
            {
                if (!this.FieldExist(column.ColumnName))
                {
                    this[column.ColumnName].Value = dataRow[column.ColumnName];
                }
            }
        }

        /// <summary>
        /// Załaduj wartości pól zapamiętanych poprzednio.
        /// </summary>
        private void LoadSaveFields()
        {
            // This runs before Create, so the values go into temp fields. Blank names from doubled
            // or trailing commas are skipped: "a, ,b" loads only "a" and "b".
            foreach (string field in this.saveFields.Split(','))
            {
                if (field.Trim() != "")
                {
                    this[field.Trim()].Value = Settings.ReadString("SaveFields." + this.TableName, field.Trim());
                }
            }
        }

        /// <summary>
        /// Przepisz wartości i ustawienia pól pomocniczych do pól edytora.
        /// </summary>
        private void CopyTempToData()
        {
            if (dataRow == null)
            {
                return;
            }
            foreach (DataColumn column in dataRow.Table.Columns)
            {
                // Every column has a temp field at this point, because CopyDataRowToTemp created
                // one for each. The value is set before the handler is copied, so a copied handler
                // does not fire for this assignment. Handlers attached before creation, such as by
                // AddDataField with Internal, are carried over to the real field. SetChangeNotify
                // later replaces the handler on all visible fields, so copied handlers survive
                // only on hidden fields.
                this[column.ColumnName].Value = tempEditorSection[column.ColumnName].Value;
                this[column.ColumnName].Enabled = tempEditorSection[column.ColumnName].Enabled;
                this[column.ColumnName].ValueChanged = tempEditorSection[column.ColumnName].ValueChanged;
                // Dictionary settings are copied only when the temp field has them. An empty temp
                // field therefore does not clear a dictionary declared in Create.
                if (tempEditorSection[column.ColumnName].Dictionary != null)
                {
                    this[column.ColumnName].Dictionary = tempEditorSection[column.ColumnName].Dictionary;
                }
                if (tempEditorSection[column.ColumnName].DictionaryField != null && tempEditorSection[column.ColumnName].DictionaryField != "")
                {
                    this[column.ColumnName].DictionaryField = tempEditorSection[column.ColumnName].DictionaryField;
                }
            }
        }

        /// <summary>
        /// Załaduj istniejący wpis.
        /// </summary>
        /// <param name="identity">Identyfikator pobieranego wpisu</param>
        public virtual void Update(long identity)
        {
            // This follows the same sequence as Insert, without remembered fields or SetDefault.
            // With an identity of 0 or less no row is read: dataRow keeps its previous value,
            // which is null on first use, and the copy steps then do nothing.
            DataBase.BeginTransaction();
            if (identity > 0)
            {
                dataRow = DataBase.Update(tableName, identity);
            }
            CopyDataRowToTemp();
            this.identity = identity;
            editorMode = EditorMode.Update;
            this.Create();
            isCreated = true;
            CopyTempToData();
            this.LoadData();
            SetIdentityInSections();
            this.SetChangeNotify();
            modified = false;
        }

        /// <summary>
        /// Utwórz nowy wpis.
        /// </summary>
        public virtual void Insert()
        {
            // The order of these steps matters. isCreated is still false here, so the row values,
            // the choice id, the remembered fields and SetDefault all land in temp fields, and so
            // do any indexer writes made inside Create. Create builds the real fields. Only after
            // isCreated is set does CopyTempToData move every column from temp into the real or
            // hidden fields, overwriting the values Create gave them. SetChangeNotify comes last,
            // so none of this loading marks the entry as modified.
            DataBase.BeginTransaction();
            dataRow = DataBase.Insert(tableName);
            CopyDataRowToTemp();
            editorMode = EditorMode.Insert;
            // The first column of the new row is taken as the identifier. The record already
            // exists under this Id, which is why Rollback deletes it while the mode is Insert.
            identity = Utils.ToLong(dataRow[0]);
            if (choice != null)
            {
                this[choice.ColumnName].Value = choice.Id;
            }
            LoadSaveFields();
            SetDefault();
            Create();
            isCreated = true;
            CopyTempToData();
            LoadData();
            SetIdentityInSections();
            this.SetChangeNotify();
            modified = false;
        }

        /// <summary>
        /// Utwórz nowy wpis jako kopię innego istniejącego.
        /// </summary>
        public virtual void InsertLink(long identityLink)
        {
            DataBase.BeginTransaction();
            // Clone returns the identifier of the new copy. The copy is then reloaded through
            // Update, so it is edited and posted like an existing record. Source holds the top row
            // of the original record.
            identity = Clipboard.Clone(TableName, identityLink, false, false, "", 0);
            source = DataBase.TopSelect("*", TableName, DataFunctions.WhereIdentity(TableName, identityLink), "", "");
            dataRow = DataBase.Update(tableName, identity);
            CopyDataRowToTemp();
            editorMode = EditorMode.InsertLink;
            identity = Utils.ToLong(dataRow[0]);
            this.identityLink = identityLink;
            if (choice != null)
            {
                this[choice.ColumnName].Value = choice.Id;
            }
            SetDefaultLink();
            Create();
            isCreated = true;
            CopyTempToData();
            LoadData();
            SetIdentityInSections();
            SetChangeNotify();
            modified = false;
        }

        /// <summary>
        /// Otwórz dialog bez wpisu w bazie danych.
        /// </summary>
        public virtual void Open()
        {
            // This opens without a transaction or a row. dataRow is not touched, identity is 0,
            // and no temp values are copied, so anything Create does not set stays empty. SaveData
            // posts nothing while dataRow is null.
            editorMode = EditorMode.Open;
            identity = 0;
            if (choice != null)
            {
                this[choice.ColumnName].Value = choice.Id;
            }
            Create();
            isCreated = true;
            SetChangeNotify();
            modified = false;
        }

        /// <summary>
        /// Napełnij edytor danymi z XML.
        /// </summary>
        /// <param name="content">Zawartość pliku XML</param>
        public virtual void BindingXML(string content)
        {
            // Only visible fields whose column starts with '#' are filled. Each reads the tag
            // named without the '#', so "#Numer" reads tag "Numer". A missing tag leaves the field
            // unchanged.
            foreach (EditorField editorField in this.Fields)
            {
                if (editorField.ColumnName != null && editorField.ColumnName[0] == '#')
                {
                    string name = editorField.ColumnName.Substring(1, editorField.ColumnName.Length - 1);
                    string value = Utils.GetXMLTag(content, name);
                    if (value != null)
                    {
                        this[editorField.ColumnName].Value = value;
                    }
                }
            }
        }

        /// <summary>
        /// Zweryfikuj wprowadzone w edytorze pola.
        /// </summary>
        /// <param name="message">Komunikat błędu.</param>
        /// <returns>Wynik walidacji.</returns>
        public virtual bool AbsoluteValidation(out string message)
        {
            message = "";
            return true;
        }

        /// <summary>
        /// Zweryfikuj wypełnione w edytorze pola.
        /// </summary>
        /// <param name="message">Komunikat błędu.</param>
        /// <returns>Wynik walidacji.</returns>
        public virtual bool ConditionalValidation(out string message)
        {
            message = "";
            return true;
        }

        /// <summary>
        /// Zweryfikuj pola i sekcje edytora.
        /// </summary>
        /// <returns>Wynik walidacji edytora</returns>
        public bool Validate(out string message, out string columnName)
        {
            // Fields are checked in section order, and each field goes through required, maximum
            // length, pattern, then type. The first failure returns, and columnName names the
            // field for the caller. Grid sections are checked only after every field passes.
            message = "";
            columnName = "";
            foreach (EditorField editorField in this.Fields)
            {
                if (editorField.Required && editorField.AsString.Length == 0)
                {
                    message = "Pole \"" + editorField.Caption + "\" jest wymagane.";
                    columnName = editorField.ColumnName;
                    return false;
                }
                // A MaxLength of 0 means no limit. The length is measured on AsString, so a
                // currency field is measured by its formatted text.
                if (editorField.MaxLength > 0 && editorField.AsString.Length > editorField.MaxLength)
                {
                    message = "Pole \"" + editorField.Caption + "\" może zawierać maksymalnie " + editorField.MaxLength + " znaków.";
                    columnName = editorField.ColumnName;
                    return false;
                }
                // A required empty field has already failed above, so in effect the pattern is
                // checked only on non-empty values. An empty pattern means no format check.
                if (editorField.Required || (!editorField.Required && editorField.AsString.Length > 0))
                {
                    if (editorField.Pattern.Length > 0)
                    {
                        if (!Regex.IsMatch(editorField.AsString, editorField.Pattern))
                        {
                            message = "Niewłaściwy format danych w polu \"" + editorField.Caption + "\".";
                            columnName = editorField.ColumnName;
                            return false;
                        }
                    }
                }
                switch (editorField.EditorFieldType)
                {
                    case EditorFieldType.Currency:
                        // Empty values skip all type checks and are left to Required. TryParse
                        // without a culture uses the current culture, so "12,50" passes only where
                        // the comma is the decimal separator.
                        decimal currency;
                        if (!editorField.IsNull && !decimal.TryParse(editorField.AsString, out currency))
                        {
                            message = "Nieprawidłowy format kwoty w polu \"" + editorField.Caption + "\".";
                            columnName = editorField.ColumnName;
                            return false;
                        }
                        break;
                    case EditorFieldType.Float:
                        float floatNumber;
                        if (!editorField.IsNull && !float.TryParse(editorField.AsString, out floatNumber))
                        {
                            message = "Nieprawidłowy format liczby rzeczywistej w polu \"" + editorField.Caption + "\".";
                            columnName = editorField.ColumnName;
                            return false;
                        }
                        break;
                    case EditorFieldType.Integer:
                        long integerNumber;
                        if (!editorField.IsNull && !long.TryParse(editorField.AsString, out integerNumber))
                        {
                            message = "Nieprawidłowy format liczby całkowitej w polu \"" + editorField.Caption + "\".";
                            columnName = editorField.ColumnName;
                            return false;
                        }
                        break;
                    // Numeric is checked exactly like Integer, as a 64-bit whole number.
                    case EditorFieldType.Numeric:
                        long numeric;
                        if (!editorField.IsNull && !long.TryParse(editorField.AsString, out numeric))
                        {
                            message = "Nieprawidłowy format liczby całkowitej w polu \"" + editorField.Caption + "\".";
                            columnName = editorField.ColumnName;
                            return false;
                        }
                        break;
                    case EditorFieldType.Date:
                        DateTime date;
                        if (!editorField.IsNull && !DateTime.TryParse(editorField.AsString, out date))
                        {
                            message = "Nieprawidłowy format daty w polu \"" + editorField.Caption + "\".";
                            columnName = editorField.ColumnName;
                            return false;
                        }
                        break;
                    case EditorFieldType.NIP:
                        if (!editorField.IsNull && !Utils.IsNIP(editorField.AsString))
                        {
                            message = "Nieprawidłowy numer NIP w polu \"" + editorField.Caption + "\".";
                            columnName = editorField.ColumnName;
                            return false;
                        }
                        break;
                    case EditorFieldType.PrefixUE:
                        if (!editorField.IsNull && !Utils.IsUECountry(editorField.AsString))
                        {
                            message = "Nieprawidłowy prefiks kraju Unii Europejskiej w polu \"" + editorField.Caption + "\".";
                            columnName = editorField.ColumnName;
                            return false;
                        }
                        break;
                    case EditorFieldType.EMail:
                        if (!editorField.IsNull && !Utils.IsEmail(editorField.AsString))
                        {
                            message = "Nieprawidłowy format adresu e-mail w polu \"" + editorField.Caption + "\".";
                            columnName = editorField.ColumnName;
                            return false;
                        }
                        break;
                    case EditorFieldType.REGON:
                        if (!editorField.IsNull && !Utils.IsREGON(editorField.AsString))
                        {
                            message = "Nieprawidłowy numer REGON w polu \"" + editorField.Caption + "\".";
                            columnName = editorField.ColumnName;
                            return false;
                        }
                        break;
                    case EditorFieldType.PESEL:
                        if (!editorField.IsNull && !Utils.IsPESEL(editorField.AsString))
                        {
                            message = "Nieprawidłowy numer PESEL w polu \"" + editorField.Caption + "\".";
                            columnName = editorField.ColumnName;
                            return false;
                        }
                        break;
                    case EditorFieldType.IBAN:
                        if (!editorField.IsNull && !Utils.IsIBAN(editorField.AsString))
                        {
                            message = "Nieprawidłowy numer rachunku bankowego w polu \"" + editorField.Caption + "\".";
                            columnName = editorField.ColumnName;
                            return false;
                        }
                        break;
                    // List and NIPUE get no type check.
                    case EditorFieldType.List:
                        break;
                    case EditorFieldType.NIPUE:
                        break;
                }
            }
            foreach (EditorSection editorSection in this.Sections)
            {
                // A required grid that has not been loaded is opened first, so Count reflects its
                // rows. For a grid failure, columnName holds the grid's table name rather than a
                // field column.
                if (editorSection.Required && editorSection.IsGrid)
                {
                    if (editorSection.Grid.DataTable == null)
                    {
                        editorSection.Grid.Open();
                    }
                    if (editorSection.Grid.Count == 0)
                    {
                        message = "Lista \"" + editorSection.Caption + "\" nie może być pusta.";
                        columnName = editorSection.Grid.TableName;
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Zapisz dane wypełnione w pola edytora do rekordu bazy danych.
        /// </summary>
        protected virtual void SaveData()
        {
            if (dataRow == null)
            {
                return;
            }
            // Column names starting with '#' belong only to the editor (BindingXML fills them) and
            // are never written. Separators have no column name and are skipped. Read-only columns
            // are never assigned.
            foreach (EditorField field in this.Fields)
            {
                if (field.ColumnName != null && field.ColumnName[0] != '#' && !dataRow.Table.Columns[field.ColumnName].ReadOnly)
                {
                    // Value gives DBNull.Value for an empty field, so empty inputs are stored as
                    // NULL.
                    dataRow[field.ColumnName] = field.Value;
                }
            }
            // Hidden fields include every row column that had no visible field, created by
            // CopyTempToData. The row's other columns are therefore written back with their loaded
            // values.
            foreach (EditorField field in hiddenEditorSection.Fields)
            {
                if (field.ColumnName != null && field.ColumnName[0] != '#' && !dataRow.Table.Columns[field.ColumnName].ReadOnly)
                {
                    dataRow[field.ColumnName] = field.Value;
                }
            }
            // zapamiętaj pola zapisywane
            if (this.EditorMode == EditorMode.Insert)
            {
                // Fields are remembered only for new entries. Booleans are stored as "1" or "0".
                // Other values are stored through Value.ToString(), so an empty field is stored as
                // an empty string. LoadSaveFields reads them back under the same section,
                // "SaveFields." followed by the table name.
                foreach (string name in saveFields.Split(','))
                {
                    string nameItem = name.Trim();
                    if (nameItem == "")
                    {
                        continue;
                    }
                    if (this[nameItem].EditorFieldType == EditorFieldType.Boolean || this[nameItem].EditorFieldType == EditorFieldType.BooleanLongText)
                    {
                        if (this[nameItem].AsBoolean)
                        {
                            Settings.WriteString("SaveFields." + this.TableName, nameItem, "1");
                        }
                        else
                        {
                            Settings.WriteString("SaveFields." + this.TableName, nameItem, "0");
                        }
                    }
                    else
                    {
                        Settings.WriteString("SaveFields." + this.TableName, nameItem, this[nameItem].Value.ToString());
                    }
                }
            }
            // przywróć nazwę tabeli
            dataRow.Table.TableName = tableName;
            // zapisz w bazie danych
            DataBase.Post(dataRow);
        }

        /// <summary>
        /// Procedura odziedziczana wykonywana przy wycofywaniu edycji wpisu.
        /// </summary>
        protected virtual void Cancel()
        {
        }

        /// <summary>
        /// Potwierdź wszystkie zmiany i przygotuj się do kolejnych.
        /// </summary>
        public virtual void Commit()
        {
            // The row is posted before DataBase.Commit, so the save is part of the transaction.
            this.SaveData();
            DataBase.Commit();
            editorMode = EditorMode.Commited;
            modified = false;
        }

        /// <summary>
        /// Cofnij wszystkie zmiany.
        /// </summary>
        public virtual void Rollback()
        {
            if (TableName == null || tableName.Length == 0)
            {
                return;
            }
            // An inserted or copied record already exists in the database under Id, so it is
            // deleted before the transaction is rolled back. An update only needs the rollback.
            if (editorMode == EditorMode.Insert || editorMode == EditorMode.InsertLink)
            {
                DataBase.Delete(TableName, Id);
            }
            DataBase.Rollback();
            Cancel();
            editorMode = EditorMode.Rollbacked;
        }

        /// <summary>
        /// Kolumna wyświetlana w tytule edytora.
        /// </summary>
        public string DescriptionColumnName
        {
            get { return descriptionColumnName; }
            set { descriptionColumnName = value; }
        }

        /// <summary>
        /// The setter stores the title in lower case, and Open mode capitalises the first letter
        /// again. For example, "Faktura" is stored as "faktura", shown as "Dodawanie faktura" in
        /// Insert mode and as "Faktura" in Open mode.
        /// </summary>
        public override string Title
        {
            get
            {
                switch (editorMode)
                {
                    case EditorMode.Insert:
                        if (title != null && title.Length > 0)
                        {
                            return "Dodawanie " + title;
                        }
                        else
                        {
                            return "Dodawanie nowego wpisu";
                        }
                    case EditorMode.InsertLink:
                        if (title != null && title.Length > 0)
                        {
                            return "Dodawanie " + title;
                        }
                        else
                        {
                            return "Dodawanie nowego wpisu";
                        }
                    case EditorMode.Update:
                        if (title != null && title.Length > 0)
                        {
                            if (descriptionColumnName != null && descriptionColumnName.Length > 0)
                            {
                                // The description is read through the indexer. A name with no
                                // matching field adds an empty hidden field and shows "".
                                return "Edycja " + title + ": \"" + this[descriptionColumnName].AsString + "\"";
                            }
                            else
                            {
                                return "Edycja " + title;
                            }
                        }
                        else
                        {
                            if (descriptionColumnName != null && descriptionColumnName.Length > 0)
                            {
                                return "Edycja: \"" + this[descriptionColumnName].AsString + "\"";
                            }
                            else
                            {
                                return "Edycja";
                            }
                        }
                    case EditorMode.View:
                        if (title != null && title.Length > 0)
                        {
                            if (descriptionColumnName != null && descriptionColumnName.Length > 0)
                            {
                                return "Podgląd " + title + ": \"" + this[descriptionColumnName].AsString + "\"";
                            }
                            else
                            {
                                return "Podgląd " + title;
                            }
                        }
                        else
                        {
                            if (descriptionColumnName != null && descriptionColumnName.Length > 0)
                            {
                                return "Podgląd: \"" + this[descriptionColumnName].AsString + "\"";
                            }
                            else
                            {
                                return "Podgląd";
                            }
                        }
                    case EditorMode.Open:
                        if (title != null && title.Length > 0)
                        {
                            return title.Substring(0, 1).ToUpper() + title.Substring(1, title.Length - 1);
                        }
                        else
                        {
                            return "Nieznany";
                        }
                    default:
                        return "Nieznany";
                }
            }
            set
            {
                if (value != null)
                {
                    title = value.ToLower();
                }
                else
                {
                    title = null;
                }
            }
        }

        /// <summary>
        /// Bieżący stan otwarcia edytora.
        /// </summary>
        public EditorMode EditorMode
        {
            get { return editorMode; }
            set { editorMode = value; }
        }

        /// <summary>
        /// Sprawdź czy zawiera podaną nazwę pola.
        /// </summary>
        /// <param name="columnName">Nazwa kolumny</param>
        public bool FieldExist(string columnName)
        {
            // Before creation only temp fields count. Afterwards only visible and hidden fields
            // count, so the same name can give different answers before and after Create.
            if (isCreated)
            {
                foreach (EditorSection item in editorSections)
                {
                    if (item[columnName] != null)
                    {
                        return true;
                    }
                }
                foreach (EditorField item in hiddenEditorSection.Fields)
                {
                    if (item.ColumnName == columnName)
                    {
                        return true;
                    }
                }
            }
            else
            {
                foreach (EditorField item in tempEditorSection.Fields)
                {
                    if (item.ColumnName == columnName)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Lista pól formularza dialogu kolejno we wszystkich używanych sekcjach.
        /// </summary>
        public Collection<EditorField> Fields
        {
            // This builds a new collection on every read, so adding to it or removing from it does
            // not change the editor. Hidden and temp fields are not included.
            get
            {
                Collection<EditorField> editorFields = new Collection<EditorField>();
                foreach (EditorSection editorSection in editorSections)
                {
                    foreach (EditorField editorField in editorSection.Fields)
                    {
                        editorFields.Add(editorField);
                    }
                }
                return editorFields;
            }
        }

        /// <summary>
        /// Lista wszystkich pól ukrytych. Nie są w menadżerze sekcji.
        /// </summary>
        public Collection<EditorField> Hiddens
        {
            get
            {
                // This is also a copy, built on each read.
                Collection<EditorField> editorFields = new Collection<EditorField>();
                foreach (EditorField editorField in hiddenEditorSection.Fields)
                {
                    editorFields.Add(editorField);
                }
                return editorFields;
            }
        }

        /// <summary>
        /// Lista sekcji w edytorze.
        /// To jest tytuł sekcji, jej grid (jeżeli jest), lista pól.
        /// </summary>
        public Collection<EditorSection> Sections
        {
            // This is the live collection, unlike Fields and Hiddens.
            get { return editorSections; }
        }

        /// <summary>
        /// Zwróć sekcję o podanym nagłówku.
        /// </summary>
        /// <param name="caption">Nagłówek sekcji</param>
        public EditorSection GetSection(string caption)
        {
            foreach (EditorSection editorSection in this.Sections)
            {
                if (editorSection.Caption == caption)
                {
                    return editorSection;
                }
            }
            return null;
        }

        /// <summary>
        /// Wybory końcowego wyniku dialogowego przekazywanego wywołującemu dialog.
        /// Za jego pomocą można przekazać referencję do dalszych obliczeń.
        /// Przykładem jest wybór/dodanie kontrahenta w dialogu nowej sprzedaży, która przy zatwierdzaniu wymaga id kontrahenta.
        /// </summary>
        public Choice Choice
        {
            get { return choice; }
        }

        /// <summary>
        /// Usuń pole o podanej nazwie kolumny.
        /// </summary>
        public void Delete(string columnName)
        {
            // Removes the field from every visible section and from the hidden and temp sections.
            foreach (EditorSection editorSection in Sections)
            {
                editorSection.Delete(columnName);
            }
            hiddenEditorSection.Delete(columnName);
            tempEditorSection.Delete(columnName);
        }

        /// <summary>
        /// Wywołaj zdarzenie obsługi zmiany. Dzięki temu można poinformować inne pola w edytorze.
        /// </summary>
        public void ForceChange(EditorField editorField)
        {
            // Runs the overridable ValueChanged, which in this class sets Modified.
            this.ValueChanged(editorField);
        }

        /// <summary>
        /// Pole formularza dialogu odszukiwane za pomocą nazwy kolumny w rekordzie.
        /// </summary>
        public EditorField this[string columnName]
        {
            // This never returns null. Before Create has finished, names resolve only in the temp
            // section. Afterwards they resolve in the visible sections first, then in the hidden
            // section. An unknown name gets a new Hidden field in whichever of those is current,
            // so reading a misspelt name quietly adds a field. SaveData writes hidden fields back
            // to the row, so any name used here after creation should be a row column or start
            // with '#'.
            get
            {
                if (isCreated)
                {
                    foreach (EditorSection editorSection in editorSections)
                    {
                        EditorField editorField = editorSection[columnName];
                        if (editorField != null)
                        {
                            return editorField;
                        }
                    }
                    foreach (EditorField editorField in hiddenEditorSection.Fields)
                    {
                        if (editorField.ColumnName == columnName)
                        {
                            return editorField;
                        }
                    }
                    EditorField newEditorField = new EditorField(columnName, columnName, EditorFieldType.Hidden);
                    hiddenEditorSection.AddDataField(newEditorField);
                    return newEditorField;
                }
                else
                {
                    foreach (EditorField editorField in tempEditorSection.Fields)
                    {
                        if (editorField.ColumnName == columnName)
                        {
                            return editorField;
                        }
                    }
                    EditorField newEditorField = new EditorField(columnName, columnName, EditorFieldType.Hidden);
                    tempEditorSection.AddDataField(newEditorField);
                    return newEditorField;
                }
            }
        }

        /// <summary>
        /// Pole formularza dialogu odszukiwane za pomocą numerów sekcji i pola.
        /// </summary>
        public EditorField this[int sectionIndex, int fieldIndex]
        {
            get { return Sections[sectionIndex].Fields[fieldIndex]; }
        }

        /// <summary>
        /// Nazwa tabeli wpisu.
        /// </summary>
        public string TableName
        {
            get { return tableName; }
            set { tableName = value; }
        }

        /// <summary>
        /// Identyfikator edytowanego wpisu.
        /// </summary>
        public long Id
        {
            get { return identity; }
        }

        /// <summary>
        /// Bieżący czas.
        /// </summary>
        protected string Now
        {
            get { return Utils.Now; }
        }

        /// <summary>
        /// Informacja, że wpis został zmodyfikowany.
        /// </summary>
        public bool Modified
        {
            set { modified = value; }
            get { return modified; }
        }

        /// <summary>
        /// Nazwa pliku z ikoną, która wyświetlana jest w nagłówku formularza.
        /// </summary>
        public string ImageFileName
        {
            get { return imageFileName; }
            set { imageFileName = value; }
        }

        public View OwnerView
        {
            get { return ownerView; }
            set { ownerView = value; }
        }

        /// <summary>
        /// Ustaw nazwę pola edytora do automatycznego wywoływania akcji biznesowej dla grida.
        /// </summary>
        public string AutoActionFieldName
        {
            get { return autoActionFieldName; }
            set { autoActionFieldName = value; }
        }

        /// <summary>
        /// Identyfikator rekordu linkowanego. Oznacza, że ten obiekt jest jego linkiem.
        /// </summary>
        public long IdLink
        {
            get { return identityLink; }
            set { identityLink = value; }
        }

        /// <summary>
        /// Informuje, że wpis jest oparty na innym. Linkuje go - identityLink>0.
        /// </summary>
        public bool IsLinked
        {
            get { return IdLink > 0; }
        }

        /// <summary>
        /// Czy dane zostały wczytane do edytora.
        /// </summary>
        public bool IsCreated
        {
            get { return isCreated; }
        }
        /// <summary>
        /// Set only by InsertLink; null otherwise.
        /// </summary>
        DataRow source;
        public DataRow Source
        {
            get { return source; }
        }

        /// <summary>
        /// Rekord zawierający załadowane dane z bazy danych.
        /// </summary>
        public DataRow DataRow
        {
            get { return dataRow; }
        }
    }
}
