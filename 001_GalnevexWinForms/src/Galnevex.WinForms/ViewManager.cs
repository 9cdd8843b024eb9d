/*
 * Builds and maintains the right-click menu for a data view. Assigning View rebuilds the menu.
 * Standard insert, update, delete, print, copy, paste, select-all and summary items appear
 * according to the view's flags and type. The view's own options follow, then the grid and
 * preference entries. ButtonsEnabled later toggles those same items, so it must run only after
 * View is set. Click handlers forward to the view, the editor forms or FormPrint, and several are
 * empty virtuals for subclasses.
 */
using Galnevex.Library.Data;
using System;
using System.Drawing;
using System.Windows.Forms;
using View = Galnevex.Library.Data.View;
using Clipboard = Galnevex.Library.Data.Clipboard;

namespace Galnevex.WinForms
{
    public class ViewManager
    {
        /// <summary>
        /// Stays null until the View setter runs, and almost every handler dereferences it.
        /// </summary>
        private View view;
        private ContextMenuStrip contextMenuStrip;
        /// <summary>
        /// Each standard item is assigned only when its view flag allows it, so these fields can
        /// stay null. ButtonsEnabled re-checks the same flags before touching them.
        /// </summary>
        private ToolStripMenuItem toolStripMenuItemAdd;
        private ToolStripMenuItem toolStripMenuItemUpdate;
        private ToolStripMenuItem toolStripMenuItemDelete;
        private ToolStripMenuItem toolStripMenuItemPrint;
        private ToolStripMenuItem toolStripMenuItemCopy;
        private ToolStripMenuItem toolStripMenuItemPaste;
        private ToolStripMenuItem toolStripMenuItemSelectAll;
        private ToolStripMenuItem toolStripMenuItemViewSummary;
        private ViewManagerDataChange viewManagerDataChange;
        /// <summary>
        /// Holds the last value given to ButtonsEnabled; the constructor starts it at true.
        /// </summary>
        private bool buttonsEnabled;
        private readonly bool autoOpen;
        /// <summary>
        /// StartTimer records this tick count and StopTimer subtracts it.
        /// </summary>
        private long startTimer;

        public ViewManager(bool autoOpen)
        {
            buttonsEnabled = true;
            this.autoOpen = autoOpen;
        }

        /// <summary>
        /// Creates a new strip on each call, so reassigning View replaces the previous menu rather
        /// than appending to it.
        /// </summary>
        private void CreateContextMenuStrip()
        {
            contextMenuStrip = new ContextMenuStrip();
            // Font is immutable, so a new font is built with the same family and a size passed
            // through Schemas.TextScale.
            contextMenuStrip.Font = new Font(contextMenuStrip.Font.FontFamily, Schemas.TextScale(contextMenuStrip.Font.Size));
            // Each time the menu opens, its current top-level items are handed to
            // FormController.MenuStripOpened.
            contextMenuStrip.Opened += delegate(object sender, EventArgs e) { FormController.MenuStripOpened(contextMenuStrip.Items); };

            // TreeDate views get none of the standard items, only the view's options and the
            // trailing entries.
            if (!(view is TreeDate))
            {
                if (view.IsInsert)
                    toolStripMenuItemAdd = AddContextMenuStrip(new EventHandler(InsertClick), "&Dodaj...", "insert.png", "N, Control");

                if (view.IsUpdate)
                    toolStripMenuItemUpdate = AddContextMenuStrip(new EventHandler(UpdateClick), "&Zmień...", "update.png", "F2");

                if (view.IsDelete)
                    toolStripMenuItemDelete = AddContextMenuStrip(new EventHandler(DeleteClick), "&Usuń...", "delete.png", "Delete");

                if (view.IsInsert || view.IsUpdate || view.IsDelete)
                    AddContextMenuStripSeparator();

                if (view.IsPrint)
                {
                    toolStripMenuItemPrint = AddContextMenuStrip(new EventHandler(PrintClick), "D&rukuj...", "print.png", "P, Control");
                    AddContextMenuStripSeparator();
                    // With more than two print items, the main item becomes a submenu. Each
                    // non-null entry gets a child tagged with it, and null entries become
                    // separators. With two or fewer, only MainPrint is attached and there are no
                    // children.
                    if (view.PrintItems.Count > 2)
                    {
                        bool IsShortCut = true;
                        toolStripMenuItemPrint.Tag = view.PrintItems.MainPrint;
                        foreach (PrintItem printItem in view.PrintItems)
                        {
                            if (printItem is not null)
                            {
                                ToolStripMenuItem toolStripMenuItemPrintItem = toolStripMenuItemPrint.DropDownItems.Add(printItem.Title + "...") as ToolStripMenuItem;
                                toolStripMenuItemPrintItem.Click += new EventHandler(PrintClick);
                                // Only the first non-null child gets Ctrl+P.
                                if (IsShortCut)
                                {
                                    toolStripMenuItemPrintItem.ShortcutKeys = (Keys.P | Keys.Control);
                                    IsShortCut = false;
                                }
                                toolStripMenuItemPrintItem.Tag = printItem;
                            }
                            else
                            {
                                toolStripMenuItemPrint.DropDownItems.Add(new ToolStripSeparator());
                            }
                        }
                    }
                    else
                    {
                        toolStripMenuItemPrint.Tag = view.PrintItems.MainPrint;
                    }
                }

                // Copy is offered whenever the standard block is built, with no flag to check.
                toolStripMenuItemCopy = AddContextMenuStrip(new EventHandler(CopyClick), "&Kopiuj", "copy.png", "C, Control");
                if (view.IsPaste)
                    toolStripMenuItemPaste = AddContextMenuStrip(new EventHandler(PasteClick), "W&klej", "paste.png", "V, Control");

                AddContextMenuStripSeparator();
                if (view.IsSelectAll)
                    toolStripMenuItemSelectAll = AddContextMenuStrip(new EventHandler(SelectAllClick), "Z&aznacz wszystko", "selectall.png", "A, Control");

                if (view is Grid && view.IsViewSummary)
                {
                    AddContextMenuStripSeparator();
                    toolStripMenuItemViewSummary = AddContextMenuStrip(new EventHandler(ViewSummaryClick), "Pod&sumowanie wartości...", "calculator.png", "U, Control");
                }

                // Separates the standard block from the options only when the view has options.
                if (view.Options.Count > 0)
                    AddContextMenuStripSeparator();
            }

            // Options nest up to three levels. The first two levels honour separators, images and
            // shortcuts, while third-level entries get only their Caption text, the tag and the
            // click handler.
            foreach (Option option in view.Options)
            {
                if (option.IsSeparator)
                {
                    AddContextMenuStripSeparator();
                }
                else
                {
                    // The Option is stored in Tag so FormController.OptionClick and ButtonsEnabled
                    // can recover it from the menu item.
                    ToolStripMenuItem toolStripMenuItem = AddContextMenuStrip(new EventHandler(FormController.OptionClick), 
                                                                           option.Description, option.ImageFileName, option.ShortCut);
                    toolStripMenuItem.Tag = option;
                    if (option.IsOptions)
                    {
                        foreach (Option subOption in option.Options)
                        {
                            if (subOption.IsSeparator)
                            {
                                toolStripMenuItem.DropDownItems.Add(new ToolStripSeparator());
                            }
                            else
                            {
                                // Built with the static factory and added to the parent's dropdown
                                // rather than the strip, so ButtonsEnabled never revisits it.
                                ToolStripMenuItem subToolStripMenuItem = CreateContextMenuStrip(new EventHandler(FormController.OptionClick), 
                                                                                               subOption.Description, subOption.ImageFileName, subOption.ShortCut);
                                subToolStripMenuItem.Tag = subOption;
                                toolStripMenuItem.DropDownItems.Add(subToolStripMenuItem);
                                if (subOption.IsOptions)
                                {
                                    foreach (Option subSubOption in subOption.Options)
                                    {
                                        ToolStripMenuItem subSubToolStripMenuItem = new ToolStripMenuItem()
                                        {
                                            Text = subSubOption.Caption,
                                            Tag = subSubOption
                                        };
                                        subSubToolStripMenuItem.Click += new EventHandler(FormController.OptionClick);
                                        subToolStripMenuItem.DropDownItems.Add(subSubToolStripMenuItem);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            AddContextMenuStripSeparator();

            if (view is Grid)
                AddContextMenuStrip(new EventHandler(AutoAdjustClick), "Wy&równaj kolumny", "autoadjust.png", "J, Control");

            if (!(view is Tree))
                AddContextMenuStrip(new EventHandler(PreferencesClick), "Dostosowanie widoku...", "windowpreferences.png", "W, Control");
        }

        /// <summary>
        /// The setter is the only place the menu is built, so ContextMenuStrip returns null until a
        /// view is assigned.
        /// </summary>
        public View View
        {
            get { return view; }
            set
            {
                view = value;
                CreateContextMenuStrip();
            }
        }

        /// <summary>
        /// Works without a strip. imageFileName and shortCut must not be null; an empty name skips
        /// the image and an empty shortcut skips the key binding. The shortcut is parsed as a list
        /// of Keys flag names: "N, Control" gives Keys.N | Keys.Control. A string that fails to
        /// parse leaves Keys.None.
        /// </summary>
        public static ToolStripMenuItem CreateContextMenuStrip(EventHandler onClick, string text, string imageFileName, string shortCut)
        {
            ToolStripMenuItem toolStripMenuItem = new ToolStripMenuItem(text);
            if (onClick != null)
                toolStripMenuItem.Click += onClick;
            if (imageFileName.Length > 0)
                toolStripMenuItem.Image = Schemas.Image(imageFileName, 16, 16, true);
            if (shortCut.Length > 0)
            {
                Enum.TryParse(shortCut, out Keys shortCutKey);
                toolStripMenuItem.ShortcutKeys = shortCutKey;
            }
            return toolStripMenuItem;
        }

        /// <summary>
        /// Needs the strip created by the View setter. It returns the item so callers can tag it or
        /// keep it in a field.
        /// </summary>
        public ToolStripMenuItem AddContextMenuStrip(EventHandler onClick, string text, string imageFileName, string shortCut)
        {
            ToolStripMenuItem toolStripMenuItem = CreateContextMenuStrip(onClick, text, imageFileName, shortCut);
            contextMenuStrip.Items.Add(toolStripMenuItem);
            return toolStripMenuItem;
        }

        /// <summary>
        /// Refuses a separator at the top of the menu or right after another one, so flag-driven
        /// sections never stack dividers. For example, a TreeDate view with no options reaches the
        /// final separator call with an empty strip and adds nothing.
        /// </summary>
        public void AddContextMenuStripSeparator()
        {
            if (contextMenuStrip.Items.Count == 0 || contextMenuStrip.Items[contextMenuStrip.Items.Count - 1] is ToolStripSeparator)
                return;
            contextMenuStrip.Items.Add(new ToolStripSeparator());
        }

        /// <summary>
        /// This handler is a no-op in the base class; the insert, update, select-all, preferences
        /// and auto-adjust handlers are likewise empty for subclasses to override.
        /// </summary>
        public virtual void InsertClick(object sender, EventArgs e)
        {
        }

        public virtual void UpdateClick(object sender, EventArgs e)
        {
        }

        public virtual void DeleteClick(object sender, EventArgs e)
        {
            view.Delete();
        }

        /// <summary>
        /// The clicked item's Tag must hold a PrintItem, either MainPrint or one child. That item
        /// gets the selected and visible rows, and for a Grid also SynchronizeOpen as its refresh
        /// callback, before FormPrint opens. Nothing happens when no row is selected.
        /// </summary>
        public virtual void PrintClick(object sender, EventArgs e)
        {
            if (!(sender is ToolStripItem) || view.SelectedRows.Count <= 0)
                return;
            PrintItem printItem = (sender as ToolStripItem).Tag as PrintItem;
            printItem.Rows = view.SelectedRows;
            printItem.VisibleRows = view.VisibleRows;
            if (view is Grid grid)
                printItem.RefreshView = grid.SynchronizeOpen;
            new FormPrint(printItem).Open();
        }

        public virtual void CutClick(object sender, EventArgs e)
        {
            // Cut requires delete permission and paste requires insert permission; copy has no
            // check.
            if (!UserContext.IsDeletePermission)
            {
                FormMessageBox.Warning("Zalogowany użytkownik nie posiada uprawnień do wycinania danych.");
                return;
            }
            view.Cut();
            // The clipboard now has content, so paste is enabled at once without waiting for
            // ButtonsEnabled.
            if (toolStripMenuItemPaste is not null)
                toolStripMenuItemPaste.Enabled = true;
        }

        public virtual void CopyClick(object sender, EventArgs e)
        {
            view.Copy();
            if (toolStripMenuItemPaste is not null)
                toolStripMenuItemPaste.Enabled = true;
        }

        public virtual void PasteClick(object sender, EventArgs e)
        {
            if (!UserContext.IsInsertPermission)
            {
                FormMessageBox.Warning("Zalogowany użytkownik nie posiada uprawnień do wklejania danych.");
                return;
            }
            view.Paste();
        }

        public virtual void ViewSummaryClick(object sender, EventArgs e)
        {
            // The "as Grid" cast yields null for other view types; the menu adds this item only
            // for grids.
            Controller.Open(new EditorViewSummary(view as Grid));
        }

        public virtual void ViewValuesClick(object sender, EventArgs e)
        {
            EditorViewValues editorViewValues = new EditorViewValues(view.TableName);
            FormEditor formEditor = new FormEditor()
            {
                Editor = editorViewValues
            };
            formEditor.Update(view.Id);

            // Reloads the view only when the editor ends in Commited mode, so an abandoned edit
            // leaves the data untouched.
            if (formEditor.Editor.EditorMode == EditorMode.Commited)
                view.Open();
        }

        public virtual void ConsoleSQLClick(object sender, EventArgs e)
        {
            Controller.Open(new EditorConsoleSQL());
            // Reopens the view after Controller.Open returns, whether or not anything changed.
            view.Open();
        }

        public virtual void Reorganizer(object sender, EventArgs e)
        {
            Controller.Open(new EditorDataBaseReorganizer());
            view.Open();
        }

        public virtual void SelectAllClick(object sender, EventArgs e)
        {
        }

        public virtual void PreferencesClick(object sender, EventArgs e)
        {
        }

        public virtual void AutoAdjustClick(object sender, EventArgs e)
        {
        }

        public bool AutoOpen
        {
            get { return autoOpen;}
        }

        public bool ButtonsEnabled
        {
            get { return buttonsEnabled; }
            // Reapplies enabled state to the existing items, reading the same flags used to create
            // them, so the view must be the one the menu was built from.
            set
            {
                buttonsEnabled = value;
                if (!(view is TreeDate))
                {
                    if (view.IsUpdate)
                        toolStripMenuItemUpdate.Enabled = buttonsEnabled && view.SelectedRows.Count == 1;
                    if (view.IsDelete)
                        toolStripMenuItemDelete.Enabled = buttonsEnabled;

                    if (view.IsPrint)
                        toolStripMenuItemPrint.Enabled = buttonsEnabled;
                    toolStripMenuItemCopy.Enabled = buttonsEnabled;
                    if (view.IsPaste)
                        toolStripMenuItemPaste.Enabled = !Clipboard.IsEmpty;

                    if (view is Grid && view.IsViewSummary && view.DataTable is not null)
                        toolStripMenuItemViewSummary.Enabled = buttonsEnabled && view.DataTable.Rows.Count > 0;

                    // Only top-level items are visited; submenu entries keep whatever state they
                    // had.
                    foreach (ToolStripItem toolStripItem in contextMenuStrip.Items)
                    {
                        if (toolStripItem.Tag is Option)
                        {
                            Option option = toolStripItem.Tag as Option;
                            // Create-grid, create-tree and create-form options always stay
                            // enabled. Others are disabled only when marked IsContext and either
                            // buttons are off or the selection is not exactly one row. For
                            // example, an IsContext option with two rows selected is disabled.
                            switch (option.OptionAction)
                            {
                                case OptionActions.CreateGrid:
                                case OptionActions.CreateTree:
                                case OptionActions.CreateForm:
                                    toolStripItem.Enabled = true;
                                    break;
                                default:
                                    toolStripItem.Enabled = !option.IsContext || (buttonsEnabled && view.SelectedRows.Count == 1);
                                    break;
                            }
                            // Text and image are refreshed from the Option every time, at 16x16
                            // for image-before-text items and 32x32 for any other layout.
                            toolStripItem.Text = option.Description;
                            if (toolStripItem.TextImageRelation == TextImageRelation.ImageBeforeText)
                                toolStripItem.Image = Schemas.Image(option.ImageFileName, 16, 16, true);
                            else
                                toolStripItem.Image = Schemas.Image(option.ImageFileName, 32, 32, true);
                        }
                    }
                }
            }
        }

        public ContextMenuStrip ContextMenuStrip
        {
            get { return contextMenuStrip; }
        }

        public ViewManagerDataChange ViewManagerDataChange
        {
            get { return viewManagerDataChange; }
            set { viewManagerDataChange = value; }
        }

        public void StartTimer()
        {
            startTimer = DateTime.Now.Ticks;
        }

        public void StopTimer(string message = "")
        {
            // Shows elapsed whole milliseconds, the tick difference divided by TicksPerMillisecond
            // with integer division: 25,000,000 ticks gives 2500. A non-empty message appears on
            // its own line above the time.
            if (message != "")
                MessageBox.Show(message + "\r\nCzas: " + ((DateTime.Now.Ticks - startTimer) / TimeSpan.TicksPerMillisecond).ToString("F0"));
            else
                MessageBox.Show("Czas: " + ((DateTime.Now.Ticks - startTimer) / TimeSpan.TicksPerMillisecond).ToString("F0"));
        }
    }
}
