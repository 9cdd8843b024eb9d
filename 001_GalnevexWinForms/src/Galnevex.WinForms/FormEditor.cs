/*
 * Builds a modal dialog at run time from an Editor. Each section with a grid or visible fields
 * becomes a tab page, and each visible field gets a caption label and a control chosen by its
 * EditorFieldType. Values travel both ways through EditorField.Value: ControlValueChanged writes a
 * control's value into its field, and RefreshControls writes every field back into its control,
 * while the refreshing flag stops those writes from echoing back. Insert, InsertLink, Update and
 * Open first put the Editor into a mode, then ShowEditor rebuilds the controls and shows the
 * dialog. Saving runs three validation steps before Editor.Commit, and closing an uncommitted
 * entry asks before Editor.Rollback if it was modified.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Galnevex.Library.Data;
using View = Galnevex.Library.Data.View;

namespace Galnevex.WinForms
{
    /// <summary>
    /// Okno edytora: sekcje edytora jako zakładki, pola jako kontrolki, zapis i wycofanie wpisu.
    /// </summary>
    public class FormEditor : FormWindow
    {
        /// <summary>
        /// Must be set before Insert, InsertLink, Update or Open is called. Only
        /// FormEditorFormClosing allows it to be null.
        /// </summary>
        private Editor editor;
        private int defaultWidth;
        /// <summary>
        /// True while code writes values into controls. ControlValueChanged then ignores the change
        /// events that those writes raise.
        /// </summary>
        private bool refreshing;
        /// <summary>
        /// Maps each column name to its field control and each grid table name to its DataGridView.
        /// CreateControls rebuilds it.
        /// </summary>
        private readonly Dictionary<string, Control> controls = new Dictionary<string, Control>();
        private readonly Dictionary<Control, EditorField> fields = new Dictionary<Control, EditorField>();
        /// <summary>
        /// Maps each field control to what sits on the panel: a Panel holding the control and its
        /// buttons, or the control itself. RefreshControls enables or disables this outer control.
        /// </summary>
        private readonly Dictionary<Control, Control> containers = new Dictionary<Control, Control>();
        /// <summary>
        /// Holds the caption label of each field control. BooleanLongText check boxes carry their
        /// own caption and have no entry here.
        /// </summary>
        private readonly Dictionary<Control, Label> labels = new Dictionary<Control, Label>();
        /// <summary>
        /// Field controls in creation order, used by FormShown to pick the first control to focus.
        /// </summary>
        private readonly List<Control> order = new List<Control>();
        protected TabControl tabControl;
        protected FlowLayoutPanel panelButtons;
        protected Button buttonSave;
        protected Button buttonCancel;

        public FormEditor()
        {
            InitializeComponent();
            // A caller may change DefaultWidth before showing, because CreateControls reads it on
            // every build.
            this.defaultWidth = Schemas.Scale(240);
        }

        /// <summary>
        /// Dodaj nowy wpis w dialogu.
        /// </summary>
        /// <returns>Identyfikator zapisanego wpisu lub -1, gdy dodawanie wycofano.</returns>
        public long Insert()
        {
            this.editor.Insert();
            // Editor.Id is returned only when the dialog ended with the editor committed;
            // otherwise the result is -1.
            return this.ShowEditor() ? this.editor.Id : -1;
        }

        /// <summary>
        /// Dodaj w dialogu nowy wpis jako kopię wpisu o podanym identyfikatorze.
        /// </summary>
        public void InsertLink(long id)
        {
            this.editor.InsertLink(id);
            this.ShowEditor();
        }

        /// <summary>
        /// Edytuj w dialogu istniejący wpis.
        /// </summary>
        /// <returns>True, gdy zmiany zapisano.</returns>
        public bool Update(long id)
        {
            this.editor.Update(id);
            return this.ShowEditor();
        }

        /// <summary>
        /// Otwórz dialog bez wpisu w bazie danych.
        /// </summary>
        public void Open()
        {
            this.editor.Open();
            this.ShowEditor();
        }

        /// <summary>
        /// Kontrolka pola edytora o podanej nazwie kolumny.
        /// </summary>
        public Control GetControl(string columnName)
        {
            Control control;
            // Returns null for an unknown column, for a hidden or internal field, and before
            // CreateControls has run.
            this.controls.TryGetValue(columnName, out control);
            return control;
        }

        public Editor Editor
        {
            get { return this.editor; }
            set { this.editor = value; }
        }

        /// <summary>
        /// Szerokość kontrolek pól edytora.
        /// </summary>
        public int DefaultWidth
        {
            get { return this.defaultWidth; }
            set { this.defaultWidth = value; }
        }

        /// <summary>
        /// Returns false; CreateControls sizes the window itself for each editor.
        /// </summary>
        protected override bool ShouldApplyWindowPlacementOnLoad
        {
            get { return false; }
        }

        private bool ShowEditor()
        {
            // Controls are rebuilt on every show, so one form can serve several entries. The
            // result depends only on the editor mode after the modal dialog closes.
            this.CreateControls();
            this.ShowDialog();
            return this.editor.EditorMode == EditorMode.Commited;
        }

        protected override void FormShown(object sender, EventArgs e)
        {
            base.FormShown(sender, e);
            foreach (Control control in this.order)
            {
                // Focuses the first control in creation order that can take focus and lies on the
                // selected tab page.
                if (control.TabStop && control.Enabled && this.TabIndexOf(control) == this.tabControl.SelectedIndex)
                {
                    this.ActiveControl = control;
                    break;
                }
            }
            // Cleared after the dialog is filled, so the close prompt reflects only changes made
            // from this point on.
            this.editor.Modified = false;
        }

        protected override void ButtonAcceptClick(object sender, EventArgs e)
        {
            string message;
            string columnName;

            // Field rules run first and move the focus to the failing column. AbsoluteValidation
            // then blocks saving outright, while ConditionalValidation only warns, and saving goes
            // on if the user answers yes.
            if (!this.editor.Validate(out message, out columnName))
            {
                FormMessageBox.Warning(message);
                this.FocusField(columnName);
                return;
            }

            if (!this.editor.AbsoluteValidation(out message))
            {
                FormMessageBox.Warning(message);
                return;
            }

            if (!this.editor.ConditionalValidation(out message) && !FormMessageBox.QuestionYesNo(message))
            {
                return;
            }

            try
            {
                this.editor.Commit();
            }
            catch (Exception exception)
            {
                // Zapis odrzucony przez bazę (np. blokada wiersza): komunikat, okno zostaje otwarte ze zmianami
                FormMessageBox.Error("Nie udało się zapisać wpisu (" + exception.GetBaseException().Message + ").");
                return;
            }
            // Commit may leave the editor uncommitted without throwing; the dialog then stays
            // open.
            if (this.editor.EditorMode != EditorMode.Commited)
            {
                return;
            }

            // Reached only after a successful commit.
            base.ButtonAcceptClick(sender, e);
        }

        private void FormEditorFormClosing(object sender, FormClosingEventArgs e)
        {
            // There is nothing to undo when no editor is set or the entry is committed, which is
            // the case after a successful save.
            if (this.editor == null || this.editor.EditorMode == EditorMode.Commited)
            {
                return;
            }

            // An unmodified entry closes without asking. A No answer cancels the close and keeps
            // all values.
            if (this.editor.Modified && !FormMessageBox.QuestionYesNo("Wprowadzone zmiany nie zostały zapisane. Czy na pewno chcesz zamknąć okno?"))
            {
                e.Cancel = true;
                return;
            }

            // Cancel, Escape and the window's close box all end here and undo the entry in the
            // editor.
            this.editor.Rollback();
        }

        private void FocusField(string columnName)
        {
            Control control = this.GetControl(columnName);
            if (control == null)
            {
                return;
            }

            // Switches to the tab that holds the control first, because a control on an unselected
            // tab page can't take focus.
            int index = this.TabIndexOf(control);
            if (index >= 0)
            {
                this.tabControl.SelectedIndex = index;
            }
            control.Focus();
        }

        private int TabIndexOf(Control control)
        {
            // Walks up the parent chain to the enclosing TabPage, and returns -1 for a control
            // outside the tab control.
            while (control != null && !(control is TabPage))
            {
                control = control.Parent;
            }

            return control == null ? -1 : this.tabControl.TabPages.IndexOf(control as TabPage);
        }

        private void CreateControls()
        {
            this.SuspendLayout();
            this.Text = this.editor.Title;
            this.Name = this.editor.GetType().FullName;
            this.buttonSave.Text = this.editor.EditorMode == EditorMode.Open ? "&OK" : "&Zapisz";
            // Clears all pages and lookup tables, so a rebuild for a new entry starts empty.
            this.tabControl.TabPages.Clear();
            this.controls.Clear();
            this.fields.Clear();
            this.containers.Clear();
            this.labels.Clear();
            this.order.Clear();

            int margin = Schemas.Scale(8);
            int labelWidth = this.LabelWidth();
            // Window width is margin, label column, margin, field column, margin. If Schemas.Scale
            // leaves values unchanged and labels stay at their minimum, that is 8 + 120 + 8 + 240
            // + 8 = 384.
            int width = margin + labelWidth + margin + this.defaultWidth + margin;
            int height = 0;
            bool isGrid = false;

            foreach (EditorSection editorSection in this.editor.Sections)
            {
                // A section with neither a grid nor any visible field or separator gets no tab.
                if (!editorSection.IsGrid && !this.HasVisibleFields(editorSection))
                {
                    continue;
                }

                TabPage tabPage = new TabPage(editorSection.Caption);
                this.tabControl.TabPages.Add(tabPage);

                if (editorSection.IsGrid)
                {
                    this.CreateGrid(tabPage, editorSection.Grid);
                    isGrid = true;
                    // A grid section without visible fields shows just the grid. Otherwise its
                    // fields go into a panel, as below.
                    if (!this.HasVisibleFields(editorSection))
                    {
                        continue;
                    }
                }

                // Pola podsekcji z tabelą stoją nad tabelą
                Panel panel = new Panel() { Dock = editorSection.IsGrid ? DockStyle.Top : DockStyle.Fill, AutoScroll = true };
                tabPage.Controls.Add(panel);

                int top = margin;
                foreach (EditorField editorField in editorSection.Fields)
                {
                    top = this.CreateField(panel, editorField, margin, labelWidth, top);
                }
                // CreateField returns the next free top, so after the loop top is the height the
                // fields need.
                panel.Height = top;
                height = Math.Max(height, top);
            }

            // Grid dialogs get at least 640 by 360 scaled pixels and a maximize box.
            if (isGrid)
            {
                width = Math.Max(width, Schemas.Scale(640));
                height = Math.Max(height, Schemas.Scale(360));
            }

            // Client height is capped at nine tenths of the primary screen's working area. Field
            // panels have AutoScroll for content taller than that.
            int maxHeight = Screen.PrimaryScreen.WorkingArea.Height * 9 / 10;
            this.ClientSize = new Size(width + Schemas.Scale(32), Math.Min(height + Schemas.Scale(40) + this.panelButtons.Height, maxHeight));
            // The user can't make the window narrower than its built width. The minimum height is
            // 200 scaled pixels, or the built height if that is less.
            this.MinimumSize = new Size(this.Width, Math.Min(this.Height, Schemas.Scale(200)));
            this.MaximizeBox = isGrid;

            // Fills every control from its field and applies enabled states and captions.
            this.RefreshControls(null);
            this.ResumeLayout(true);
        }

        private bool HasVisibleFields(EditorSection editorSection)
        {
            foreach (EditorField editorField in editorSection.Fields)
            {
                // A separator counts as visible, so a section that holds only separators still
                // gets a tab.
                if (editorField.IsSeparator || this.IsVisible(editorField))
                {
                    return true;
                }
            }

            return false;
        }

        private bool IsVisible(EditorField editorField)
        {
            return editorField.EditorFieldType != EditorFieldType.Hidden && editorField.EditorFieldType != EditorFieldType.Internal;
        }

        private int LabelWidth()
        {
            int labelWidth = Schemas.Scale(120);
            // Captions are measured in bold because required fields draw their caption bold. The
            // font is disposed after measuring.
            Font font = new Font(this.Font, FontStyle.Bold);
            foreach (EditorField editorField in this.editor.Fields)
            {
                // BooleanLongText captions sit on a full-width check box, so they don't widen the
                // label column.
                if (!editorField.IsSeparator && this.IsVisible(editorField) && editorField.EditorFieldType != EditorFieldType.BooleanLongText)
                {
                    labelWidth = Math.Max(labelWidth, TextRenderer.MeasureText(editorField.Caption, font).Width + Schemas.Scale(8));
                }
            }
            font.Dispose();

            // The result is the widest caption plus 8, kept between 120 and 360 scaled pixels. A
            // caption measuring 150 gives 158, and longer captions are cut by AutoEllipsis.
            return Math.Min(labelWidth, Schemas.Scale(360));
        }

        private int CreateField(Panel panel, EditorField editorField, int margin, int labelWidth, int top)
        {
            // Left edge of the field column, the same for every field so the controls line up.
            int left = margin + labelWidth + margin;

            if (editorField.IsSeparator)
            {
                Label separator = new Label()
                {
                    Text = editorField.Caption,
                    Font = new Font(this.Font, FontStyle.Bold),
                    Location = new Point(margin, top + Schemas.Scale(6)),
                    Size = new Size(labelWidth + margin + this.defaultWidth, Schemas.Scale(18))
                };
                Panel line = new Panel()
                {
                    BackColor = Color.Silver,
                    Location = new Point(margin, top + Schemas.Scale(25)),
                    Size = new Size(labelWidth + margin + this.defaultWidth, 1)
                };
                panel.Controls.Add(separator);
                panel.Controls.Add(line);
                // A separator takes 32 scaled pixels: its caption at +6 and its rule at +25.
                return top + Schemas.Scale(32);
            }

            // Hidden and internal fields get no control and no lookup entry. RefreshControls
            // therefore never writes them, and GetControl returns null for them.
            if (!this.IsVisible(editorField))
            {
                return top;
            }

            if (editorField.EditorFieldType == EditorFieldType.BooleanLongText)
            {
                // The check box spans both the label and field columns and is 40 scaled pixels
                // tall, so long text can wrap.
                CheckBox checkBoxLong = new CheckBox()
                {
                    Text = editorField.Caption,
                    Location = new Point(margin, top),
                    Size = new Size(labelWidth + margin + this.defaultWidth, Schemas.Scale(40)),
                    CheckAlign = ContentAlignment.TopLeft,
                    TextAlign = ContentAlignment.TopLeft
                };
                checkBoxLong.CheckedChanged += new EventHandler(this.ControlValueChanged);
                this.AddFieldControl(panel, editorField, checkBoxLong, checkBoxLong);
                return top + checkBoxLong.Height + Schemas.Scale(6);
            }

            Label label = new Label()
            {
                Text = editorField.Caption,
                Location = new Point(margin, top + Schemas.Scale(3)),
                Size = new Size(labelWidth, Schemas.Scale(18)),
                AutoEllipsis = true
            };
            // Required fields are marked by a bold caption.
            if (editorField.Required)
            {
                label.Font = new Font(this.Font, FontStyle.Bold);
            }
            panel.Controls.Add(label);

            Control control = this.CreateFieldControl(editorField);
            Control container = this.CreateFieldContainer(editorField, control);
            container.Location = new Point(left, top);
            this.AddFieldControl(panel, editorField, control, container);
            this.labels[control] = label;

            // The next top is below the container plus a 6-pixel gap. Containers with buttons are
            // taller than one line.
            return top + container.Height + Schemas.Scale(6);
        }

        private void AddFieldControl(Panel panel, EditorField editorField, Control control, Control container)
        {
            panel.Controls.Add(container);
            // A later field with the same column name replaces the earlier entry in controls, but
            // both stay in fields.
            this.controls[editorField.ColumnName] = control;
            this.fields[control] = editorField;
            this.containers[control] = container;
            this.order.Add(control);
        }

        private Control CreateFieldControl(EditorField editorField)
        {
            // Single-line height used by most field types; multiline text is 80 scaled pixels
            // tall.
            int height = Schemas.Scale(22);

            switch (editorField.EditorFieldType)
            {
                case EditorFieldType.LongText:
                    TextBox textBoxMemo = new TextBox()
                    {
                        Multiline = true,
                        AcceptsReturn = true,
                        ScrollBars = ScrollBars.Vertical,
                        Size = new Size(this.defaultWidth, Schemas.Scale(80))
                    };
                    if (editorField.MaxLength > 0) textBoxMemo.MaxLength = editorField.MaxLength;
                    textBoxMemo.TextChanged += new EventHandler(this.ControlValueChanged);
                    return textBoxMemo;

                case EditorFieldType.Integer:
                case EditorFieldType.Float:
                case EditorFieldType.Numeric:
                case EditorFieldType.Currency:
                    TextBox textBoxNumber = new TextBox()
                    {
                        TextAlign = HorizontalAlignment.Right,
                        Size = new Size(this.defaultWidth, height)
                    };
                    textBoxNumber.TextChanged += new EventHandler(this.ControlValueChanged);
                    // On leaving the box, the typed text is replaced with GetFieldText of the
                    // stored value.
                    textBoxNumber.Leave += new EventHandler(this.ControlLeave);
                    return textBoxNumber;

                // Display-only types get no change handler and are skipped by Tab.
                case EditorFieldType.CurrencyReadOnly:
                case EditorFieldType.Label:
                    return new TextBox()
                    {
                        ReadOnly = true,
                        TabStop = false,
                        TextAlign = HorizontalAlignment.Right,
                        Size = new Size(this.defaultWidth, height)
                    };

                case EditorFieldType.Date:
                case EditorFieldType.Time:
                case EditorFieldType.DateTime:
                    DateTimePicker dateTimePicker = new DateTimePicker()
                    {
                        ShowCheckBox = !editorField.Required,
                        Size = new Size(this.defaultWidth, height)
                    };
                    if (editorField.EditorFieldType == EditorFieldType.Date)
                    {
                        dateTimePicker.Format = DateTimePickerFormat.Short;
                    }
                    else if (editorField.EditorFieldType == EditorFieldType.Time)
                    {
                        dateTimePicker.Format = DateTimePickerFormat.Time;
                        dateTimePicker.ShowUpDown = true;
                    }
                    else
                    {
                        dateTimePicker.Format = DateTimePickerFormat.Custom;
                        dateTimePicker.CustomFormat = "yyyy-MM-dd HH:mm";
                    }
                    // An empty required date takes the picker's initial value, so it never stays
                    // empty.
                    if (editorField.Required && editorField.IsNull)
                    {
                        editorField.Value = dateTimePicker.Value;
                    }
                    dateTimePicker.ValueChanged += new EventHandler(this.ControlValueChanged);
                    return dateTimePicker;

                case EditorFieldType.Boolean:
                    CheckBox checkBox = new CheckBox()
                    {
                        Size = new Size(this.defaultWidth, height)
                    };
                    checkBox.CheckedChanged += new EventHandler(this.ControlValueChanged);
                    return checkBox;

                case EditorFieldType.List:
                    ComboBox comboBox = new ComboBox()
                    {
                        DropDownStyle = editorField.IsEditable ? ComboBoxStyle.DropDown : ComboBoxStyle.DropDownList,
                        Size = new Size(editorField.Dictionary != null ? this.defaultWidth - Schemas.Scale(32) : this.defaultWidth, height)
                    };
                    this.FillList(comboBox, editorField);
                    comboBox.SelectedIndexChanged += new EventHandler(this.ControlValueChanged);
                    // TextChanged also catches typing in an editable combo that doesn't select an
                    // item.
                    comboBox.TextChanged += new EventHandler(this.ControlValueChanged);
                    return comboBox;

                case EditorFieldType.Button:
                    Button button = new Button()
                    {
                        Text = editorField.Caption,
                        Tag = editorField,
                        Size = new Size(this.defaultWidth / 2, height + Schemas.Scale(2))
                    };
                    // Button fields open the field's dictionary, just like the ... button does.
                    // CreateFieldContainer adds a read-only box beside it that shows the value.
                    button.Click += new EventHandler(this.DictionaryClick);
                    return button;

                case EditorFieldType.File:
                    return new TextBox()
                    {
                        ReadOnly = true,
                        Size = new Size(this.defaultWidth, height)
                    };

                default:
                    TextBox textBox = new TextBox()
                    {
                        Size = new Size(this.defaultWidth, height)
                    };
                    if (editorField.MaxLength > 0) textBox.MaxLength = editorField.MaxLength;
                    if (editorField.EditorFieldType == EditorFieldType.Search)
                    {
                        // Search fields suggest the values already stored in this column.
                        this.FillAutoComplete(textBox, editorField);
                    }
                    textBox.TextChanged += new EventHandler(this.ControlValueChanged);
                    return textBox;
            }
        }

        private Control CreateFieldContainer(EditorField editorField, Control control)
        {
            int height = Schemas.Scale(22);

            if (editorField.EditorFieldType == EditorFieldType.List && editorField.Dictionary != null)
            {
                // For dictionary lists, the combo sits at the left and the ... button at the right
                // edge of a panel as wide as the field column.
                Panel panel = new Panel() { Size = new Size(this.defaultWidth, control.Height) };
                Button button = new Button()
                {
                    Text = "...",
                    Tag = editorField,
                    Location = new Point(this.defaultWidth - Schemas.Scale(28), 0),
                    Size = new Size(Schemas.Scale(28), control.Height)
                };
                button.Click += new EventHandler(this.DictionaryClick);
                panel.Controls.Add(control);
                panel.Controls.Add(button);
                return panel;
            }

            if (editorField.EditorFieldType == EditorFieldType.Button)
            {
                Panel panel = new Panel() { Size = new Size(this.defaultWidth, control.Height) };
                TextBox textBox = new TextBox()
                {
                    ReadOnly = true,
                    TabStop = false,
                    Tag = editorField,
                    Location = new Point(control.Width + Schemas.Scale(4), Schemas.Scale(1)),
                    Size = new Size(this.defaultWidth - control.Width - Schemas.Scale(4), height)
                };
                // The read-only box must be the panel's second child, because SetControlValue
                // writes the value into Controls[1].
                panel.Controls.Add(control);
                panel.Controls.Add(textBox);
                return panel;
            }

            if (editorField.EditorFieldType == EditorFieldType.File)
            {
                control.Width = this.defaultWidth;
                Panel panel = new Panel() { Size = new Size(this.defaultWidth, control.Height + height + Schemas.Scale(6)) };
                panel.Controls.Add(control);
                // Two buttons share the width below the text box, with a 4-pixel gap. For a width
                // of 240 each button is 118 wide, and the second starts at 122.
                int width = (this.defaultWidth - Schemas.Scale(4)) / 2;
                string[] captions = { "Wczytaj...", "Otwórz" };
                EventHandler[] handlers = { this.FileLoadClick, this.FileOpenClick };
                for (int i = 0; i < captions.Length; i++)
                {
                    Button button = new Button()
                    {
                        Text = captions[i],
                        Tag = editorField,
                        Location = new Point(i * (width + Schemas.Scale(4)), control.Height + Schemas.Scale(4)),
                        Size = new Size(width, height + Schemas.Scale(2))
                    };
                    button.Click += handlers[i];
                    panel.Controls.Add(button);
                }
                return panel;
            }

            // Other field types need no container.
            return control;
        }

        private void FillList(ComboBox comboBox, EditorField editorField)
        {
            // The refreshing flag keeps Items.Clear from reaching ControlValueChanged. The
            // previous value is restored rather than cleared, so a call made while refreshing is
            // already true leaves it true.
            bool refreshingList = this.refreshing;
            this.refreshing = true;
            comboBox.Items.Clear();
            // Optional lists start with an item whose key is empty, which selects no value.
            if (!editorField.Required)
            {
                comboBox.Items.Add(new DataFieldListItem("", ""));
            }
            comboBox.Items.AddRange(editorField.List);
            this.refreshing = refreshingList;
        }

        private void FillAutoComplete(TextBox textBox, EditorField editorField)
        {
            // Editors without a table get no suggestions.
            if (string.IsNullOrEmpty(this.editor.TableName))
            {
                return;
            }

            AutoCompleteStringCollection values = new AutoCompleteStringCollection();
            // Loads the distinct values of the column from the editor's table, sorted by that
            // column.
            foreach (System.Data.DataRow dataRow in DataBase.Select("DISTINCT " + editorField.ColumnName, this.editor.TableName, "", editorField.ColumnName, "", 0).Rows)
            {
                values.Add(dataRow[0].ToString());
            }
            textBox.AutoCompleteCustomSource = values;
            textBox.AutoCompleteSource = AutoCompleteSource.CustomSource;
            textBox.AutoCompleteMode = AutoCompleteMode.SuggestAppend;
        }

        private void CreateGrid(TabPage tabPage, Grid grid)
        {
            DataGridView dataGridView = new DataGridView()
            {
                Dock = DockStyle.Fill,
                BorderStyle = BorderStyle.None
            };
            ToolStrip toolStrip = new ToolStrip()
            {
                Dock = DockStyle.Top,
                Font = this.Font,
                GripStyle = ToolStripGripStyle.Hidden
            };
            tabPage.Controls.Add(dataGridView);
            tabPage.Controls.Add(toolStrip);

            // The manager is kept reachable through the grid's Tag, and its handlers serve the
            // toolbar buttons.
            DataGridViewManager dataGridViewManager = new DataGridViewManager(grid, dataGridView, true);
            dataGridView.Tag = dataGridViewManager;

            if (grid.IsInsert)
                toolStrip.Items.Add("Dodaj...", Schemas.Image("insert.png", 16, 16, true), dataGridViewManager.InsertClick);
            if (grid.IsUpdate)
                toolStrip.Items.Add("Zmień...", Schemas.Image("update.png", 16, 16, true), dataGridViewManager.UpdateClick);
            if (grid.IsDelete)
                toolStrip.Items.Add("Usuń...", Schemas.Image("delete.png", 16, 16, true), dataGridViewManager.DeleteClick);
            // The toolbar is hidden when the grid allows none of insert, update or delete.
            toolStrip.Visible = toolStrip.Items.Count > 0;

            // Registered by table name so GetControl can find the grid. It has no fields entry, so
            // RefreshControls leaves it alone.
            this.controls[grid.TableName] = dataGridView;
        }

        private void ControlValueChanged(object sender, EventArgs e)
        {
            if (this.refreshing)
            {
                return;
            }

            Control control = sender as Control;
            EditorField editorField = this.fields[control];
            editorField.Value = this.GetControlValue(control, editorField);
            // The changed control itself is not written back, which keeps typing uninterrupted;
            // every other control re-reads its field.
            this.RefreshControls(control);
        }

        private void ControlLeave(object sender, EventArgs e)
        {
            Control control = sender as Control;
            // Runs under refreshing, so rewriting the text does not feed back through
            // ControlValueChanged.
            this.refreshing = true;
            this.SetControlValue(control, this.fields[control]);
            this.refreshing = false;
        }

        private object GetControlValue(Control control, EditorField editorField)
        {
            if (control is CheckBox)
            {
                return (control as CheckBox).Checked;
            }

            if (control is DateTimePicker)
            {
                DateTimePicker dateTimePicker = control as DateTimePicker;
                // An unchecked optional picker gives an empty string, not a date.
                if (dateTimePicker.ShowCheckBox && !dateTimePicker.Checked)
                {
                    return "";
                }
                return dateTimePicker.Value;
            }

            if (control is ComboBox)
            {
                ComboBox comboBox = control as ComboBox;
                // The item's key is used when the list is fixed, or when the text still equals the
                // selected item's text. Otherwise an editable combo returns its typed text, and a
                // fixed list with no item returns an empty string.
                if (comboBox.SelectedItem is DataFieldListItem && (comboBox.DropDownStyle == ComboBoxStyle.DropDownList || comboBox.Text == comboBox.SelectedItem.ToString()))
                {
                    return (comboBox.SelectedItem as DataFieldListItem).Key;
                }
                return comboBox.DropDownStyle == ComboBoxStyle.DropDownList ? "" : comboBox.Text;
            }

            return control.Text;
        }

        private void SetControlValue(Control control, EditorField editorField)
        {
            if (control is CheckBox)
            {
                (control as CheckBox).Checked = editorField.AsBoolean;
            }
            else if (control is DateTimePicker)
            {
                DateTimePicker dateTimePicker = control as DateTimePicker;
                if (editorField.IsNull)
                {
                    if (dateTimePicker.ShowCheckBox) dateTimePicker.Checked = false;
                }
                else
                {
                    dateTimePicker.Value = editorField.AsDateTime;
                    if (dateTimePicker.ShowCheckBox) dateTimePicker.Checked = true;
                }
            }
            else if (control is ComboBox)
            {
                ComboBox comboBox = control as ComboBox;
                int index = -1;
                for (int i = 0; i < comboBox.Items.Count; i++)
                {
                    // Items are matched by key against the field's string value; with no match the
                    // index stays -1.
                    if ((comboBox.Items[i] as DataFieldListItem).Key == editorField.AsString)
                    {
                        index = i;
                        break;
                    }
                }
                // The index is set only when it differs. An editable combo with no matching key
                // then shows the raw value as its text.
                if (comboBox.SelectedIndex != index) comboBox.SelectedIndex = index;
                if (index < 0 && comboBox.DropDownStyle == ComboBoxStyle.DropDown) comboBox.Text = editorField.AsString;
            }
            else if (control is Button)
            {
                // The button's container holds the read-only value box as its second child.
                this.containers[control].Controls[1].Text = editorField.AsString;
            }
            else
            {
                string text = this.GetFieldText(editorField);
                if (control.Text != text) control.Text = text;
            }
        }

        private string GetFieldText(EditorField editorField)
        {
            // A null value shows as empty text for every type.
            if (editorField.IsNull)
            {
                return "";
            }

            switch (editorField.EditorFieldType)
            {
                case EditorFieldType.CurrencyReadOnly:
                    return Utils.ToCurrencyString(editorField.Value);
                case EditorFieldType.Label:
                    return editorField.Value is DBNull ? editorField.AsString : editorField.Value.ToString();
                case EditorFieldType.File:
                    byte[] data = editorField.Value as byte[];
                    // Binary file contents show as their size, so a 2048-byte value reads "2048
                    // B".
                    return data != null ? data.Length + " B" : editorField.AsString;
                default:
                    return editorField.AsString;
            }
        }

        private void RefreshControls(Control source)
        {
            this.refreshing = true;
            foreach (KeyValuePair<Control, EditorField> item in this.fields)
            {
                if (item.Key != source)
                {
                    this.SetControlValue(item.Key, item.Value);
                }
                // Enabling the container also enables or disables its buttons and value box.
                this.containers[item.Key].Enabled = item.Value.Enabled;
                if (this.labels.ContainsKey(item.Key))
                {
                    // Captions are re-read on every refresh, so a field's caption may change while
                    // editing.
                    this.labels[item.Key].Text = item.Value.Caption;
                }
            }
            this.refreshing = false;
        }

        private void DictionaryClick(object sender, EventArgs e)
        {
            EditorField editorField = (sender as Control).Tag as EditorField;
            // A null window means no dictionary dialog was shown, and nothing changes.
            FormWindow formWindow = FormController.ShowDictionary(editorField.Dictionary);
            if (formWindow == null)
            {
                return;
            }

            if (formWindow.DialogResult == DialogResult.OK)
            {
                // The selected entry comes from a FormBrowser's Browser, or otherwise from a
                // FormTree's Tree. Its DictionaryField is read by id into the field.
                View view = formWindow is FormBrowser ? (View)(formWindow as FormBrowser).Browser : (formWindow as FormTree).Tree;
                editorField.Value = DataBase.SimpleSelect(editorField.DictionaryField, view.TableName, DataFunctions.WhereIdentity(view.TableName, view.Id));
            }
            formWindow.Dispose();

            // The combo is refilled from editorField.List and all controls are refreshed, even
            // when the dictionary was cancelled.
            Control control = this.GetControl(editorField.ColumnName);
            if (control is ComboBox)
            {
                this.FillList(control as ComboBox, editorField);
            }
            this.RefreshControls(null);
        }

        private void FileLoadClick(object sender, EventArgs e)
        {
            EditorField editorField = (sender as Control).Tag as EditorField;
            using (OpenFileDialog openFileDialog = new OpenFileDialog())
            {
                if (openFileDialog.ShowDialog() == DialogResult.OK)
                {
                    // The editor stores the file under the column, and the refresh then shows its
                    // size in the read-only box.
                    this.editor.LoadFromFile(editorField.ColumnName, openFileDialog.FileName);
                    this.RefreshControls(null);
                }
            }
        }

        private void FileOpenClick(object sender, EventArgs e)
        {
            this.editor.OpenFile(((sender as Control).Tag as EditorField).ColumnName);
        }

        /// <summary>
        /// Cancel is added first, so with right-to-left flow it sits at the far right and Save sits
        /// to its left. Cancel's DialogResult closes the form, which runs FormEditorFormClosing.
        /// </summary>
        private void InitializeComponent()
        {
            this.tabControl = new TabControl();
            this.panelButtons = new FlowLayoutPanel();
            this.buttonSave = new Button();
            this.buttonCancel = new Button();
            this.SuspendLayout();
            // tabControl
            this.tabControl.Dock = DockStyle.Fill;
            this.tabControl.Name = "tabControl";
            // buttonSave
            this.buttonSave.Name = "buttonSave";
            this.buttonSave.Size = new Size(Schemas.Scale(90), Schemas.Scale(28));
            this.buttonSave.Text = "&Zapisz";
            this.buttonSave.Click += new EventHandler(this.ButtonAcceptClick);
            // buttonCancel
            this.buttonCancel.DialogResult = DialogResult.Cancel;
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new Size(Schemas.Scale(90), Schemas.Scale(28));
            this.buttonCancel.Text = "&Anuluj";
            // panelButtons
            this.panelButtons.Dock = DockStyle.Bottom;
            this.panelButtons.FlowDirection = FlowDirection.RightToLeft;
            this.panelButtons.Height = Schemas.Scale(44);
            this.panelButtons.Padding = new Padding(Schemas.Scale(4));
            this.panelButtons.Controls.Add(this.buttonCancel);
            this.panelButtons.Controls.Add(this.buttonSave);
            // FormEditor
            this.CancelButton = this.buttonCancel;
            this.Controls.Add(this.tabControl);
            this.Controls.Add(this.panelButtons);
            this.Font = Schemas.GetFont();
            this.MinimizeBox = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.FormClosing += new FormClosingEventHandler(this.FormEditorFormClosing);
            this.ResumeLayout(false);
        }
    }
}
