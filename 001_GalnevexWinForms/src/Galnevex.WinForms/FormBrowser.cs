/*
 * Runs a data browser window: a main grid with up to four filter trees around it, a details and
 * preview tab area, a sums panel, a quick-search box and a status strip. Menus and toolbar are
 * built at load time from the Browser object's flags, print items and options. The Browser setter
 * must run before the form loads, because it creates the DataGridViewManager that FormLoad wires
 * every command to. Grid selection changes restart a short timer that refreshes buttons, details,
 * sums and the visible preview tab. Layout visibility and splitter positions are read from and
 * written to per-user settings keyed by the form Name.
 */
using System;
using System.Data;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using Galnevex.Library.Data;
using System.Collections.Generic;
using System.Linq;

namespace Galnevex.WinForms
{
    /// <summary>
    /// Extends FormView, whose helpers (AddToolStripButton, AddToolStripMenuItem, AddTabPage, the
    /// Last... properties, Settings, SetIcon) are used here to build the dynamic UI.
    /// Designer-created controls are protected or public. The per-command items are private and
    /// stay null when the matching Browser flag is off.
    /// </summary>
    public class FormBrowser : FormView
    {
        /// <summary>
        /// Owns the two timers and is disposed in Dispose.
        /// </summary>
        protected System.ComponentModel.IContainer components;
        public System.Windows.Forms.MenuStrip menuStrip;
        protected System.Windows.Forms.ToolStripMenuItem toolStripMenuItemData;
        protected System.Windows.Forms.ToolStripMenuItem toolStripMenuItemEdit;
        protected System.Windows.Forms.ToolStripMenuItem toolStripMenuItemView;
        protected System.Windows.Forms.ToolStripMenuItem toolStripMenuItemHelp;
        public System.Windows.Forms.ToolStrip toolStrip;
        protected ToolStripTextBox textBoxSmallFilter;
        protected ToolStripLabel labelSmallFilter;
        protected ToolStripButton buttonClearSmallFilter;
        protected ToolStripMenuItem toolStripMenuItemOptions;
        public System.Windows.Forms.Panel panelChoose;
        protected System.Windows.Forms.TreeView treeViewLeftTop;
        protected System.Windows.Forms.TreeView treeViewLeftBottom;
        protected DataGridView dataGridView;
        protected System.Windows.Forms.TabControl tabControl;
        protected System.Windows.Forms.TabPage tabPageDetails;
        protected System.Windows.Forms.TreeView treeViewRightTop;
        protected System.Windows.Forms.TreeView treeViewRightBottom;
        protected Button buttonAccept;
        protected Button buttonClose;
        protected System.Windows.Forms.Panel panelRight;
        protected System.Windows.Forms.Splitter splitterRightMiddle;
        protected System.Windows.Forms.Panel panelLeft;
        protected System.Windows.Forms.Splitter splitterLeftMiddle;
        protected System.Windows.Forms.Splitter splitterRight;
        protected System.Windows.Forms.Splitter splitterLeft;
        protected System.Windows.Forms.Splitter splitterBottom;
        protected ListView listViewDetails;
        protected ColumnHeader columnHeaderField;
        protected ColumnHeader columnHeaderValue;
        protected TabPage tabPageSum;
        protected ListView listViewSum;
        protected ColumnHeader columnHeaderLabel;
        protected ColumnHeader columnHeaderSum;
        protected Panel panelSumFrame;
        /// <summary>
        /// Fixed gap, set to 6 pixels in CreateDetails, that is shown only between the stand-alone
        /// details list and the compact sums frame.
        /// </summary>
        protected Panel panelDetailsSum;
        protected Panel panelTopLine;
        /// <summary>
        /// Interval of 100 ms. It is restarted on every grid selection change and stopped on its
        /// first tick, so a burst of selection events leads to a single refresh.
        /// </summary>
        protected Timer timerChange;
        /// <summary>
        /// Debounce of 750 ms for the quick-search box, used only when the grid has more than 500
        /// rows.
        /// </summary>
        protected Timer timerFilter;
        /// <summary>
        /// Backing field of Browser; commands, setting keys and data refreshes all come from it.
        /// </summary>
        private Galnevex.Library.Data.Browser browser;
        /// <summary>
        /// Created by the Browser setter for the main grid. FormLoad binds insert, update, delete,
        /// print, copy and view commands to its handlers, so it must exist before FormLoad runs.
        /// </summary>
        private DataGridViewManager dataGridViewManager;
        /// <summary>
        /// Created in FormLoad over listViewDetails and refreshed from TimerTick for the current
        /// row.
        /// </summary>
        private ListViewDetailsManager listViewDetailsManager;
        protected Panel panelChooseTopLine;
        protected Panel panelSum;
        protected Panel panelFilter;
        protected Label labelFilter;
        protected Label labelFilterOff;
        protected Panel panelFilterTop;
        protected StatusStrip statusStrip;
        public System.Windows.Forms.Panel panelBottom;
        /// <summary>
        /// The update, delete and print fields below stay null unless IsUpdate, IsDelete or IsPrint
        /// was set during FormLoad, and RefreshButtons tests the same flags before touching them.
        /// For printing, either the plain button or the drop-down is created, not both.
        /// </summary>
        private ToolStripButton toolStripButtonUpdate;
        private ToolStripButton toolStripButtonDelete;
        private ToolStripButton toolStripButtonPrint;
        private ToolStripDropDownButton toolStripDownButtonPrint;
        private ToolStripMenuItem toolStripMenuItemUpdate;
        private ToolStripMenuItem toolStripMenuItemDelete;
        private ToolStripMenuItem toolStripMenuItemPrint;
        private ToolStripMenuItem toolStripMenuItemLastUsingDataBases;
        private ToolStripMenuItem toolStripMenuItemCopy;
        private ToolStripMenuItem toolStripMenuItemPaste;
        private ToolStripMenuItem toolStripMenuItemSelectAll;
        private ToolStripMenuItem toolStripMenuItemViewSummary;
        private ToolStripMenuItem toolStripMenuItemViewShowLeftTop;
        private ToolStripMenuItem toolStripMenuItemViewShowLeftBottom;
        private ToolStripMenuItem toolStripMenuItemViewShowRightTop;
        private ToolStripMenuItem toolStripMenuItemViewShowRightBottom;
        private ToolStripMenuItem toolStripMenuItemViewShowDetails;
        private ToolStripMenuItem toolStripMenuItemViewShowSums;

        /// <summary>
        /// The Browser's previous OnOpen handler, saved by the Browser setter and called first from
        /// AfterOpen so it still runs after being replaced.
        /// </summary>
        private EventDelegate afterOpen;
        /// <summary>
        /// Set by SaveSettingsView and cleared in FormLoad, so SaveSettings writes the view
        /// settings at most once per load.
        /// </summary>
        private bool settingsSaved;
        /// <summary>
        /// Last nonzero height of panelBottom. It is kept while the details panel is collapsed to
        /// height 0, so the height can be restored and saved.
        /// </summary>
        private int panelBottomVisibleHeight;
        /// <summary>
        /// Bold font shared by all status-strip value items. It is created lazily from the first
        /// item's font and disposed in Dispose.
        /// </summary>
        private Font fontBold;

        /// <summary>
        /// The 800 by 600 size holds until FormLoad, which replaces it with the browser's stored
        /// size when both dimensions are nonzero.
        /// </summary>
        public FormBrowser()
        {            
            InitializeComponent();
            this.Width = 800;
            this.Height = 600;
        }

        /// <summary>
        /// Builds the whole command surface from Browser: toolbar and Data menu entries per
        /// permission flag, print items, user options, the Edit, View and Help menus, trees, sums,
        /// details and preview tabs. Order matters here. The View toggles must exist and be checked
        /// before ShowTreeViewAndDetailsClick reads them. SelectionChanged is hooked only after the
        /// layout is applied, so the first refresh is triggered by a direct call.
        /// </summary>
        protected override void FormLoad(object sender, EventArgs e)
        {
            // A zero width or height means no stored size, so the constructor's size stays. Sizing
            // happens before base.FormLoad, so it already sees the final size.
            if (Browser.Width != 0 && Browser.Height != 0)
            {
                this.Width = Browser.Width;
                this.Height = Browser.Height;
            }
            base.FormLoad(sender, e);
            SetIcon(Browser.ImageFileName);
            tabControl.ImageList = LastImageList;
            // Tab icons share LastImageList and are scaled to 16 logical pixels through
            // Schemas.Scale.
            tabControl.ImageList.ImageSize = new Size(Schemas.Scale(16), Schemas.Scale(16));
            // Built here rather than in the Browser setter, because it needs the grid manager that
            // the setter has already created.
            listViewDetailsManager = new ListViewDetailsManager(dataGridViewManager, listViewDetails);
            tabPageDetails.ImageIndex = AddToImageList("details.png");
            tabPageSum.ImageIndex = AddToImageList("calculator.png");
            labelFilter.Image = Schemas.Image("filter.png", 16, 16, true);
            labelFilterOff.Image = Schemas.Image("close.png", 16, 16, true);
            // Reset on each load so that closing the form saves the view settings again.
            settingsSaved = false;

            Schemas.FontScale(labelFilter);
            Schemas.FontScale(menuStrip);
            Schemas.FontScale(statusStrip);
            Schemas.ResizeFonts(toolStrip);
            Schemas.ResizeFonts(tabControl);

            // Insert, update and delete each add a toolbar button and a Data menu item bound to
            // the same grid-manager handler. Update and delete keep their references for
            // RefreshButtons.
            if (Browser.IsInsert)
            {
                AddToolStripButton(toolStrip, "&Dodaj", "Kliknij, aby dodać nowy wpis...", "insert.png", dataGridViewManager.InsertClick);
                AddToolStripMenuItem(toolStripMenuItemData, "&Dodaj...", "insert.png", dataGridViewManager.InsertClick, "N, Control");
            }

            if (Browser.IsUpdate)
            {
                toolStripButtonUpdate = AddToolStripButton(toolStrip, "&Zmień", "Kliknij, aby edytować zaznaczone wpisy...", "update.png", dataGridViewManager.UpdateClick);
                toolStripMenuItemUpdate = AddToolStripMenuItem(toolStripMenuItemData, "&Zmień...", "update.png", dataGridViewManager.UpdateClick, "F2");
            }

            if (Browser.IsDelete)
            {
                toolStripButtonDelete = AddToolStripButton(toolStrip, "&Usuń", "Kliknij, aby usunąć zaznaczone wpisy...", "delete.png", dataGridViewManager.DeleteClick);
                toolStripMenuItemDelete = AddToolStripMenuItem(toolStripMenuItemData, "&Usuń...", "delete.png", dataGridViewManager.DeleteClick, "Delete");
            }

            // One separator closes the editing group, and only if at least one editing command was
            // added.
            if (Browser.IsInsert || Browser.IsUpdate || Browser.IsDelete)
            {
                AddToolStripSeparator(toolStrip);
                AddToolStripMenuSeparator(toolStripMenuItemData);
            }

            if (Browser.IsPrint)
            {
                bool key;
                // More than two print items turn the toolbar entry into a drop-down that lists
                // every item. With two or fewer, a plain button prints PrintItems.MainPrint.
                // Example: three items give a drop-down, two items give a single button.
                if (Browser.PrintItems.Count > 2)
                {
                    key = true;
                    toolStripDownButtonPrint = AddToolStripDropDownButton(toolStrip, "D&rukuj", "Kliknij, aby wydrukować...", "print.png", null);
                    // Null entries become separators. Each real item is stored in Tag, which
                    // PrintClick reads. The key flag gives Ctrl+P only to the first real item, so
                    // one null followed by two items puts the shortcut on the second entry in the
                    // list.
                    foreach (PrintItem printItem in Browser.PrintItems)
                    {
                        if (printItem != null)
                        {
                            ToolStripItem toolStripItem = toolStripDownButtonPrint.DropDownItems.Add(printItem.Title + "...");
                            toolStripItem.Click += dataGridViewManager.PrintClick;
                            if (key)
                            {
                                (toolStripItem as ToolStripMenuItem).ShortcutKeys = Keys.P | Keys.Control;
                                key = false;
                            }
                            toolStripItem.Tag = printItem;
                        }
                        else
                            toolStripDownButtonPrint.DropDownItems.Add(new ToolStripSeparator());
                    }
                }
                else
                {
                    toolStripButtonPrint = AddToolStripButton(toolStrip, "D&rukuj", "Kliknij, aby wydrukować...", "print.png", dataGridViewManager.PrintClick);
                    toolStripButtonPrint.Tag = Browser.PrintItems.MainPrint;
                }
                // The Data menu always gets a print entry tagged with MainPrint. With more than
                // two items, the same list is repeated as its submenu, again with Ctrl+P on the
                // first real item.
                toolStripMenuItemPrint = AddToolStripMenuItem(toolStripMenuItemData, "D&rukuj...", "print.png", dataGridViewManager.PrintClick, "P, Control");
                toolStripMenuItemPrint.Tag = Browser.PrintItems.MainPrint;
                if (Browser.PrintItems.Count > 2)
                {
                    key = true;
                    foreach (PrintItem printItem in Browser.PrintItems)
                    {

                        if (printItem != null)
                        {
                            ToolStripItem toolStripItem = toolStripMenuItemPrint.DropDownItems.Add(printItem.Title + "...");
                            toolStripItem.Click += dataGridViewManager.PrintClick;
                            if (key)
                            {
                                (toolStripItem as ToolStripMenuItem).ShortcutKeys = Keys.P | Keys.Control;
                                key = false;
                            }
                            toolStripItem.Tag = printItem;
                        }
                        else
                            toolStripMenuItemPrint.DropDownItems.Add(new ToolStripSeparator());
                    }
                }
                AddToolStripSeparator(toolStrip);
                AddToolStripMenuSeparator(toolStripMenuItemData);
            }

            AddToolStripMenuItem(toolStripMenuItemData, "&Rejestr operacji...", "operations.png", OperationRegisterClick, "");
            AddToolStripMenuSeparator(toolStripMenuItemData);
            AddToolStripMenuItem(toolStripMenuItemData, "&Eksport danych...", "export.png", ExportClick, "");
            AddToolStripMenuItem(toolStripMenuItemData, "&Import danych...", "import.png", ImportClick, "");
            AddToolStripMenuSeparator(toolStripMenuItemData);
            // The company submenu exists only under a multi-database license. AddDataBaseList
            // fills it, and it is rebuilt after a database is added or renamed.
            if (Library.Data.License.IsMultiDataBase)
            {
                toolStripMenuItemLastUsingDataBases = AddToolStripMenuItem(toolStripMenuItemData, "I&nne firmy...", "database.mdb", null, "");
                AddDataBaseList();
                AddToolStripMenuSeparator(toolStripMenuItemData);
            }
            AddToolStripMenuItem(toolStripMenuItemData, "Aktywuj program...", "register.png", RegisterClick, "");
            AddToolStripMenuSeparator(toolStripMenuItemData);

            buttonClearSmallFilter.Image = Schemas.Image("clear.png");
            toolStrip.Items.Add(labelSmallFilter);
            toolStrip.Items.Add(textBoxSmallFilter);
            toolStrip.Items.Add(buttonClearSmallFilter);
            AddToolStripSeparator(toolStrip);

            AddToolStripButton(toolStrip, "&Widok", "Kliknij, aby dostosować widok tabeli danych...", "windowpreferences.png", dataGridViewManager.PreferencesClick);

            // The Options menu starts hidden and disabled from the designer. It is turned on only
            // when there are options or a summary view, and FormController.MenuStripOpened updates
            // its items each time it opens.
            if (Browser.Options.Count > 0 || Browser.IsViewSummary)
            {
                AddToolStripSeparator(toolStrip);

                toolStripMenuItemOptions.Visible = true;
                toolStripMenuItemOptions.Enabled = true;
                toolStripMenuItemOptions.DropDownOpened += 
                    (sender1, e1) => FormController.MenuStripOpened(toolStripMenuItemOptions.DropDownItems);
            }

            if (Browser.IsViewSummary)
            {
                // The summary entry comes first in Options, followed by a separator only when user
                // options come after it.
                toolStripMenuItemViewSummary = AddToolStripMenuItem(toolStripMenuItemOptions, "Pod&sumowanie wartości...", "calculator.png", dataGridViewManager.ViewSummaryClick, "U, Control");
                if (Browser.Options.Count > 0)
                    AddToolStripMenuSeparator(toolStripMenuItemOptions);
            }

            // Each option yields up to two entries: a toolbar button or drop-down when IsButton is
            // set, and a menu item under Options showing Description instead of Caption. Both
            // carry the Option in Tag, for FormController.OptionClick and for RefreshButtons.
            foreach (Option option in Browser.Options)
            {
                if (option.IsSeparator)
                {
                    // Only separators whose Tag converts to 0 are drawn, on both toolbar and menu.
                    // Any other separator option is skipped entirely by the continue.
                    if (Utils.ToInt(option.Tag) == 0)
                    {
                        AddToolStripSeparator(toolStrip);
                        AddToolStripMenuSeparator(toolStripMenuItemOptions);
                    }
                    continue;
                }

                // An option with sub-options becomes a drop-down button with a check margin and no
                // image margin, nested up to two levels. Items that hold their own sub-options get
                // no Click handler, so only the leaves call OptionClick.
                if (option.IsOptions)
                {
                    if (option.IsButton)
                    {
                        ToolStripDropDownButton toolStripDropDownButton = AddToolStripDropDownButton(toolStrip, option.Caption, option.ToolTip, option.ImageFileName, null);

                        (toolStripDropDownButton.DropDown as ToolStripDropDownMenu).ShowImageMargin = false;
                        (toolStripDropDownButton.DropDown as ToolStripDropDownMenu).ShowCheckMargin = true;
                        toolStripDropDownButton.DropDownOpened +=
                            (sender1, e1) => FormController.MenuStripOpened(toolStripDropDownButton.DropDownItems);

                        toolStripDropDownButton.Tag = option;
                        foreach (Option subOption in option.Options)
                        {
                            if (subOption.IsSeparator)
                            {
                                LastToolStripDropDownButton.DropDownItems.Add(new ToolStripSeparator());
                                continue;
                            }
                            
                            ToolStripMenuItem toolStripMenuItem = new ToolStripMenuItem();

                            (toolStripMenuItem.DropDown as ToolStripDropDownMenu).ShowImageMargin = false;
                            (toolStripMenuItem.DropDown as ToolStripDropDownMenu).ShowCheckMargin = true;

                            toolStripMenuItem.Text = subOption.Caption;
                            if (!subOption.IsOptions)
                                toolStripMenuItem.Click += FormController.OptionClick;
                            toolStripMenuItem.Tag = subOption;
                            LastToolStripDropDownButton.DropDownItems.Add(toolStripMenuItem);
                            if (subOption.IsOptions)
                            {
                                foreach (Option subSubOption in subOption.Options)
                                {
                                    ToolStripMenuItem toolStripMenuItemSub = new ToolStripMenuItem();
                                    toolStripMenuItemSub.Text = subSubOption.Caption;
                                    toolStripMenuItemSub.Click += FormController.OptionClick;
                                    toolStripMenuItemSub.Tag = subSubOption;
                                    toolStripMenuItem.DropDownItems.Add(toolStripMenuItemSub);
                                }
                            }
                        }
                    }
                }
                else if (option.Caption != "" || (option.Caption == "" && (option.ImageFileName == "back.png" || option.ImageFileName == "forward.png" || option.ImageFileName == "poprzedni.png" || option.ImageFileName == "nastepny.png")))
                {
                    // A plain option gets a toolbar button only if it has a caption or uses one of
                    // the four navigation images, so caption-less arrows still appear. The button
                    // Name is the prefix plus Caption; for example, caption Zapisz gives
                    // ToolStripButton_Zapisz.
                    if (option.IsButton)
                    {
                        AddToolStripButton(toolStrip, option.Caption, option.ToolTip, option.ImageFileName, FormController.OptionClick);
                        LastToolStripButton.Tag = option;
                        LastToolStripButton.Name = "ToolStripButton_" + option.Caption;
                    }
                }
                // Reached for every non-separator option, button or not, so Options lists them
                // all. The shortcut comes from option.ShortCut.
                AddToolStripMenuItem(toolStripMenuItemOptions, option.Description, option.ImageFileName, FormController.OptionClick, option.ShortCut);                  
                LastToolStripMenuItem.Tag = option;
                // Menu copy of the sub-option tree. Separators are kept only at the first level.
                if (option.IsOptions)
                {
                    foreach (Option subOption in option.Options)
                    {
                        if (subOption.IsSeparator)
                        {
                            LastToolStripMenuItem.DropDownItems.Add(new ToolStripSeparator());
                            continue;
                        }

                        ToolStripMenuItem toolStripMenuItem = new ToolStripMenuItem();
                        toolStripMenuItem.Text = subOption.Caption;
                        toolStripMenuItem.Tag = subOption;
                        if (!subOption.IsOptions)
                            toolStripMenuItem.Click += FormController.OptionClick;
                        LastToolStripMenuItem.DropDownItems.Add(toolStripMenuItem);
                        if (subOption.IsOptions)
                        {
                            foreach (Option subSubOption in subOption.Options)
                            {
                                ToolStripMenuItem toolStripMenuItemSub = new ToolStripMenuItem();
                                toolStripMenuItemSub.Text = subSubOption.Caption;
                                toolStripMenuItemSub.Click += FormController.OptionClick;
                                toolStripMenuItemSub.Tag = subSubOption;
                                toolStripMenuItem.DropDownItems.Add(toolStripMenuItemSub);
                            }
                        }
                    }
                }
            }

            // Help sits at the right end of the toolbar, and Close is the last Data menu entry.
            AddToolStripButton(toolStrip,
                "&Pomoc",
                "Kliknij, aby dowiedzieć się więcej o tym oknie...",
                "help.png",
                HelpContextClick).Alignment = ToolStripItemAlignment.Right;
            AddToolStripMenuItem(toolStripMenuItemData, "&Zamknij", "close.png", CloseClick, "F4, Alt");

            // Paste and Select all exist only when the browser allows them. RefreshButtons tests
            // the same flags before it uses these fields.
            toolStripMenuItemCopy = AddToolStripMenuItem(toolStripMenuItemEdit, "&Kopiuj", "copy.png", dataGridViewManager.CopyClick, "C, Control"); 
            if (Browser.IsPaste) toolStripMenuItemPaste = AddToolStripMenuItem(toolStripMenuItemEdit, "W&klej", "paste.png", dataGridViewManager.PasteClick, "V, Control"); 
            AddToolStripMenuSeparator(toolStripMenuItemEdit);
            if (Browser.IsSelectAll) toolStripMenuItemSelectAll = AddToolStripMenuItem(toolStripMenuItemEdit, "Z&aznacz wszystko", "selectall.png", dataGridViewManager.SelectAllClick, "A, Control"); 

            // Each View toggle uses CheckOnClick and calls ShowTreeViewAndDetailsClick, which
            // reads every toggle again. The caption comes from the tree's Title, or a generic text
            // when the tree is null.
            toolStripMenuItemViewShowLeftTop = AddToolStripMenuItem(toolStripMenuItemView, GetTreeViewOption(Browser.TreeLeftTop), null, ShowTreeViewAndDetailsClick, "");
            toolStripMenuItemViewShowLeftTop.CheckOnClick = true;
            toolStripMenuItemViewShowLeftBottom = AddToolStripMenuItem(toolStripMenuItemView, GetTreeViewOption(Browser.TreeLeftBottom), null, ShowTreeViewAndDetailsClick, "");
            toolStripMenuItemViewShowLeftBottom.CheckOnClick = true;
            toolStripMenuItemViewShowRightTop = AddToolStripMenuItem(toolStripMenuItemView, GetTreeViewOption(Browser.TreeRightTop), null, ShowTreeViewAndDetailsClick, "");
            toolStripMenuItemViewShowRightTop.CheckOnClick = true;
            toolStripMenuItemViewShowRightBottom = AddToolStripMenuItem(toolStripMenuItemView, GetTreeViewOption(Browser.TreeRightBottom), null, ShowTreeViewAndDetailsClick, "");
            toolStripMenuItemViewShowRightBottom.CheckOnClick = true;
            // With more than three sums, the sums live in a tab, so the details toggle covers
            // both. The separate sums toggle is shown only for one to three sums, which is the
            // compact-panel case.
            if (dataGridViewManager.GridSums.Count > 3)
                toolStripMenuItemViewShowDetails = AddToolStripMenuItem(toolStripMenuItemView, "Pokazuj panel sum i szczegółów", null, ShowTreeViewAndDetailsClick, "");
            else
                toolStripMenuItemViewShowDetails = AddToolStripMenuItem(toolStripMenuItemView, "Pokazuj panel szczegółów", null, ShowTreeViewAndDetailsClick, "");
            toolStripMenuItemViewShowDetails.CheckOnClick = true;
            toolStripMenuItemViewShowSums = AddToolStripMenuItem(toolStripMenuItemView, "Pokazuj panel sum", null, ShowTreeViewAndDetailsClick, "");
            toolStripMenuItemViewShowSums.CheckOnClick = true;
            toolStripMenuItemViewShowSums.Enabled = dataGridViewManager.GridSums.Count > 0 && dataGridViewManager.GridSums.Count <= 3;
            toolStripMenuItemViewShowSums.Visible = toolStripMenuItemViewShowSums.Enabled;
            AddToolStripMenuSeparator(toolStripMenuItemView);
            AddToolStripMenuItem(toolStripMenuItemView, "&Odśwież", "refresh.png", RefreshClick, "F5");
            AddToolStripMenuSeparator(toolStripMenuItemView);
            AddToolStripMenuItem(toolStripMenuItemView, "Wy&równaj kolumny", "autoadjust.png", dataGridViewManager.AutoAdjustClick, "J, Control");
            AddToolStripMenuItem(toolStripMenuItemView, "Dostosowywanie &widoku...", "windowpreferences.png", dataGridViewManager.PreferencesClick, "W, Control");
            
            AddToolStripMenuItem(toolStripMenuItemHelp, "Pomoc - Spis &treści...", "help.png", HelpClick, "F1");
            AddToolStripMenuItem(toolStripMenuItemHelp, "Pomoc - " + Browser.Title, "help.png", HelpContextClick, "Alt, F1");
            AddToolStripMenuItem(toolStripMenuItemHelp, "Pomoc - FAQ", "help.png", HelpFAQClick, "Alt, F");
            AddToolStripMenuSeparator(toolStripMenuItemHelp);
            AddToolStripMenuItem(toolStripMenuItemHelp, "Idź do strony &www producenta programu...", "www.png", GoToWebsiteClick, "");
            AddToolStripMenuSeparator(toolStripMenuItemHelp);
            AddToolStripMenuItem(toolStripMenuItemHelp, "Zamów usługi &dodatkowe...", "extensions.png", BuyExtensionsClick, "");
            AddToolStripMenuSeparator(toolStripMenuItemHelp);
            AddToolStripMenuItem(toolStripMenuItemHelp, "Zaproponuj &nową funkcjonalność...", "proposition.png", SuggestNewOptionClick, "");
            AddToolStripMenuItem(toolStripMenuItemHelp, "Zgłoś &błąd...", "bug.png", ReportMistakeClick, "");
            AddToolStripMenuSeparator(toolStripMenuItemHelp);
            AddToolStripMenuItem(toolStripMenuItemHelp, "Aktualizacja programu...", "upgrade.png", FormController.FormMain.UpgradeClick, "");
            AddToolStripMenuSeparator(toolStripMenuItemHelp);
            AddToolStripMenuItem(toolStripMenuItemHelp, "O &programie...", "about.png", AboutClick, "Alt, A");
  
            // A stored choice wins. Otherwise details are shown when the tab control has more than
            // two pages or the details list shows a different number of visible columns than the
            // grid. This default is evaluated before CreateSums and CreatePreview change the
            // pages.
            toolStripMenuItemViewShowDetails.Checked = Settings.ReadUserBool(Name, "ShowDetails", tabControl.TabCount > 2 || !(Browser.Details.VisibleCount == Browser.GridColumns.VisibleCount));
            toolStripMenuItemViewShowSums.Checked = Settings.ReadUserBool(Name, "ShowSums", true);
            // A toggle for an absent tree is unchecked, disabled and hidden. The side panel
            // visibility, which ORs the two checks of that side, then ignores it.
            if (Browser.IsTreeLeftTop)
                toolStripMenuItemViewShowLeftTop.Checked = Settings.ReadUserBool(Name, "IsTreeViewLeftTop", true);
            else
            {
                toolStripMenuItemViewShowLeftTop.Checked = false;
                toolStripMenuItemViewShowLeftTop.Enabled = false;
                toolStripMenuItemViewShowLeftTop.Visible = false;
            }
            if (Browser.IsTreeLeftBottom)
                toolStripMenuItemViewShowLeftBottom.Checked = Settings.ReadUserBool(Name, "IsTreeViewLeftBottom", true);
            else
            {
                toolStripMenuItemViewShowLeftBottom.Checked = false;
                toolStripMenuItemViewShowLeftBottom.Enabled = false;
                toolStripMenuItemViewShowLeftBottom.Visible = false;
            }
            if (Browser.IsTreeRightTop)
                toolStripMenuItemViewShowRightTop.Checked = Settings.ReadUserBool(Name, "IsTreeViewRightTop", true);
            else
            {
                toolStripMenuItemViewShowRightTop.Checked = false;
                toolStripMenuItemViewShowRightTop.Enabled = false;
                toolStripMenuItemViewShowRightTop.Visible = false;
            }
            if (Browser.IsTreeRightBottom)
                toolStripMenuItemViewShowRightBottom.Checked = Settings.ReadUserBool(Name, "IsTreeViewRightBottom", true);
            else
            {
                toolStripMenuItemViewShowRightBottom.Checked = false;
                toolStripMenuItemViewShowRightBottom.Enabled = false;
                toolStripMenuItemViewShowRightBottom.Visible = false;
            }

            // Each present tree gets a TreeViewManager and a context-menu entry for hiding it. The
            // entry's Tag holds the matching View toggle, which ShowContextTreeViewClick unchecks.
            if (Browser.IsTreeLeftTop)
            {
                new TreeViewManager(Browser.TreeLeftTop, treeViewLeftTop, true);
                AddToolStripMenuItem(treeViewLeftTop.ContextMenuStrip, GetTreeViewOption(Browser.TreeLeftTop), null, ShowContextTreeViewClick, "");
                LastToolStripMenuItem.Checked = true;
                LastToolStripMenuItem.Tag = toolStripMenuItemViewShowLeftTop;
            }
            if (Browser.IsTreeLeftBottom)
            {
                new TreeViewManager(Browser.TreeLeftBottom, treeViewLeftBottom, true);
                AddToolStripMenuItem(treeViewLeftBottom.ContextMenuStrip, GetTreeViewOption(Browser.TreeLeftBottom), null, ShowContextTreeViewClick, "");
                LastToolStripMenuItem.Checked = true;
                LastToolStripMenuItem.Tag = toolStripMenuItemViewShowLeftBottom;
            }
            if (Browser.IsTreeRightTop)
            {
                new TreeViewManager(Browser.TreeRightTop, treeViewRightTop, true);
                AddToolStripMenuItem(treeViewRightTop.ContextMenuStrip, GetTreeViewOption(Browser.TreeRightTop), null, ShowContextTreeViewClick, "");
                LastToolStripMenuItem.Checked = true;
                LastToolStripMenuItem.Tag = toolStripMenuItemViewShowRightTop;
            }
            if (Browser.IsTreeRightBottom)
            {
                new TreeViewManager(Browser.TreeRightBottom, treeViewRightBottom, true);
                AddToolStripMenuItem(treeViewRightBottom.ContextMenuStrip, GetTreeViewOption(Browser.TreeRightBottom), null, ShowContextTreeViewClick, "");
                LastToolStripMenuItem.Checked = true;
                LastToolStripMenuItem.Tag = toolStripMenuItemViewShowRightBottom;
            }

            // All four trees update the filter banner when their selection changes.
            treeViewLeftTop.AfterSelect += TreeViewAfterSelect;
            treeViewLeftBottom.AfterSelect += TreeViewAfterSelect;
            treeViewRightTop.AfterSelect += TreeViewAfterSelect;
            treeViewRightBottom.AfterSelect += TreeViewAfterSelect;

            // Sums and details decide whether the tab control is used at all. Preview tabs are
            // then added, the trees opened, and the layout applied from the View toggles.
            CreateSums();
            CreateDetails();
            CreatePreview();
            Browser.OpenTrees();
            ShowTreeViewAndDetailsClick(sender, e);
            // The direct call starts the selection timer once, so buttons, details and sums are
            // filled before the user selects anything.
            dataGridView.SelectionChanged += DataGridViewSelectionChanged;
            DataGridViewSelectionChanged(sender, e);
            // A saved index takes priority. Otherwise, with more than one tab, the second page is
            // selected by default.
            if (tabControl.TabCount > 1)
                tabControl.SelectedIndex = Settings.ReadUserInt(Name, "TabControl.SelectedIndex", 1);
            else
                tabControl.SelectedIndex = Settings.ReadUserInt(Name, "TabControl.SelectedIndex", 0);
            tabControl.SelectedIndexChanged += TabControlSelectedIndexChanged;
            ShowPanelFilter();
            VisualStylesManager.Apply(this);
        }

        /// <summary>
        /// Restores splitter positions with defaults that depend on size. Example at scale 1: Width
        /// 800 gives max(215, 112) = 215 for each side, and Width 2000 gives max(215, 280) = 280.
        /// The middle splitters default to half the form height, and panelBottomVisibleHeight is
        /// set here for ShowTreeViewAndDetailsClick.
        /// </summary>
        protected override void LoadSettings()
        {
            splitterLeft.SplitPosition = Settings.ReadUserInt(Name, "SplitterLeft", Math.Max(Schemas.Scale(215), this.Width * 14 / 100));
            splitterRight.SplitPosition = Settings.ReadUserInt(Name, "SplitterRight", Math.Max(Schemas.Scale(215), this.Width * 14 / 100));
            splitterLeftMiddle.SplitPosition = Settings.ReadUserInt(Name, "SplitterLeftMiddle", this.Height / 2);
            splitterRightMiddle.SplitPosition = Settings.ReadUserInt(Name, "SplitterRightMiddle", this.Height / 2);
            panelBottomVisibleHeight = Settings.ReadUserInt(Name, "SplitterBottom", GetDefaultPanelBottomHeight());
            panelBottom.Height = panelBottomVisibleHeight;
        }

        /// <summary>
        /// Base settings are always saved. View settings are written only if SaveSettingsView has
        /// not already run, since that method is public and can be called directly.
        /// </summary>
        protected override void SaveSettings()
        {
            base.SaveSettings();
            if (settingsSaved)
                return;
            SaveSettingsView();
        }

        /// <summary>
        /// Writes the whole view state in one database transaction: grid columns, toggles,
        /// splitters, bottom height, selected tab, tree visibility, tree settings and each preview
        /// grid's settings. It returns early when FormLoad never created the View toggles that it
        /// reads.
        /// </summary>
        public void SaveSettingsView()
        {
            if (toolStripMenuItemViewShowDetails == null)
                return;

            DataBase.BeginTransaction();
            dataGridViewManager.SaveSettings();
            Settings.WriteUserBool(Name, "ShowDetails", toolStripMenuItemViewShowDetails.Checked);
            Settings.WriteUserBool(Name, "ShowSums", toolStripMenuItemViewShowSums.Checked);
            Settings.WriteUserInt(Name, "SplitterLeft", splitterLeft.SplitPosition);
            Settings.WriteUserInt(Name, "SplitterLeftMiddle", splitterLeftMiddle.SplitPosition);
            Settings.WriteUserInt(Name, "SplitterRight", splitterRight.SplitPosition);
            Settings.WriteUserInt(Name, "SplitterRightMiddle", splitterRightMiddle.SplitPosition);
            // Saves the live height, or the remembered height when collapsed, or the stored or
            // default value, so collapsing the panel never saves a zero.
            Settings.WriteUserInt(Name, "SplitterBottom", GetPanelBottomHeightToSave());
            Settings.WriteUserInt(Name, "TabControl.SelectedIndex", tabControl.SelectedIndex);

            if (Browser.IsTreeLeftTop)
                Settings.WriteUserBool(Name, "IsTreeViewLeftTop", toolStripMenuItemViewShowLeftTop.Checked);
            if (Browser.IsTreeLeftBottom)
                Settings.WriteUserBool(Name, "IsTreeViewLeftBottom", toolStripMenuItemViewShowLeftBottom.Checked);
            if (Browser.IsTreeRightTop)
                Settings.WriteUserBool(Name, "IsTreeViewRightTop", toolStripMenuItemViewShowRightTop.Checked);
            if (Browser.IsTreeRightBottom)
                Settings.WriteUserBool(Name, "IsTreeViewRightBottom", toolStripMenuItemViewShowRightBottom.Checked);

            if (Browser.IsTreeLeftTop)
                Browser.TreeLeftTop.SaveSettings();
            if (Browser.IsTreeLeftBottom)
                Browser.TreeLeftBottom.SaveSettings();
            if (Browser.IsTreeRightTop)
                Browser.TreeRightTop.SaveSettings();
            if (Browser.IsTreeRightBottom)
                Browser.TreeRightBottom.SaveSettings();

            // Preview managers are looked up by grid name, and missing ones are skipped.
            foreach (Grid grid in Browser.Preview)
            {
                DataGridViewManager manager = GetDataGridViewManager(grid.Name, 0);
                if (manager != null)
                    manager.SaveSettings();
            }
            DataBase.Commit();
            settingsSaved = true;
        }

        /// <summary>
        /// Rebuilds the company submenu from scratch on each call, so repeated calls do not
        /// duplicate entries. It adds the add and rename commands, one entry per known database,
        /// and a switch command. An entry is checked when its file name equals the open database's
        /// file name.
        /// </summary>
        private void AddDataBaseList()
        {
            toolStripMenuItemLastUsingDataBases.DropDownItems.Clear();
            AddToolStripMenuItem(toolStripMenuItemLastUsingDataBases, "&Dodaj...", "insert.png", DataBaseAddClick, "");
            AddToolStripMenuItem(toolStripMenuItemLastUsingDataBases, "&Zmień nazwę...", "update.png", DataBaseRenameClick, "");
            AddToolStripMenuSeparator(toolStripMenuItemLastUsingDataBases);
            DataBaseManager.CreateDataBasesList();
            foreach (DataBaseItem  dataBaseItem in DataBaseManager.DataBaseItems)
            {
                ToolStripMenuItem toolStripMenuItem = AddToolStripMenuItem(toolStripMenuItemLastUsingDataBases, dataBaseItem.Name, null, DataBaseClick, "");
                toolStripMenuItem.Checked = dataBaseItem.FileName == DataBase.FileName;
                toolStripMenuItem.Tag = dataBaseItem;
            }
            AddToolStripMenuSeparator(toolStripMenuItemLastUsingDataBases);
            AddToolStripMenuItem(toolStripMenuItemLastUsingDataBases, "Przełącz firmę...", "database.png", DataBaseChangeClick, "");
        }

        /// <summary>
        /// Applies the search text, then recomputes the sums because they depend on the visible
        /// rows, then updates the banner. It is also called directly for small grids, so it stops
        /// the timer in either case.
        /// </summary>
        private void TimerFilterTick(object sender, EventArgs e)
        {
            timerFilter.Stop();
            dataGridViewManager.Filter(textBoxSmallFilter.Text);
            RefreshSums();
            ShowPanelFilter();
        }

        /// <summary>
        /// Example: with 501 rows, each keystroke restarts the 750 ms timer, so fast typing filters
        /// once. With 500 rows or fewer, every keystroke filters at once.
        /// </summary>
        private void ToolStripTextBoxSmallFilterTextChanged(object sender, EventArgs e)
        {
            if (dataGridView.Rows.Count > 500)
            {
                timerFilter.Stop();
                timerFilter.Start();
            }
            else
                TimerFilterTick(sender, e);
        }
        
        /// <summary>
        /// While the search box has focus, the grid manager keeps the row cursor visible; LostFocus
        /// turns this off again.
        /// </summary>
        private void ToolStripTextBoxSmallFilterGotFocus(object sender, EventArgs e)
        {
            dataGridViewManager.CursorVisibleAlways = true;
        }

        private void ToolStripTextBoxSmallFilterLostFocus(object sender, EventArgs e)
        {
            dataGridViewManager.CursorVisibleAlways = false;
        }

        /// <summary>
        /// Example: a tree titled Kategorie gives the caption Pokazuj kategorie.
        /// </summary>
        private String GetTreeViewOption(Tree tree)
        {
            if (tree != null)
                return "Pokazuj " + tree.Title.ToLower();
            else
                return "Pokazuj drzewo";
        }

        /// <summary>
        /// Returns the first toolbar item whose Text matches exactly, including any ampersand, or
        /// null if none matches.
        /// </summary>
        protected ToolStripItem GetButton(string text)
        {
            foreach (ToolStripItem toolStripItem in toolStrip.Items)
                if (toolStripItem.Text == text)
                    return toolStripItem;

            return null;
        }

        /// <summary>
        /// Chooses how sums appear. With no sums, the sums tab is removed. With one to three sums,
        /// the compact panel is built under the grid and the tab is removed. With more than three,
        /// the list in the tab is filled with empty values that RefreshSums fills in, and the
        /// caption column gets the widest caption plus a scaled 30.
        /// </summary>
        private void CreateSums()
        {
            if (dataGridViewManager.GridSums.Count > 0)
            {
                if (dataGridViewManager.GridSums.Count <= 3)
                {
                    CreateCompactSumsPanel();
                    panelSumFrame.Visible = true;
                    panelSumFrame.Enabled = true;
                    tabControl.TabPages.Remove(tabPageSum);
                }
                else if (dataGridViewManager.GridSums.Count > 3)
                {
                    int maxWidth = 0;
                    foreach (GridSum gridSum in dataGridViewManager.GridSums)
                    {
                        int width = TextRenderer.MeasureText(gridSum.Caption, listViewSum.Font).Width;
                        if (width > maxWidth) maxWidth = width;
                        listViewSum.Items.Add(gridSum.Caption).SubItems.Add("");
                    }
                    listViewSum.Columns[0].Width = maxWidth + (int)Schemas.TextScale(30);
                }
            }
            else
                tabControl.TabPages.Remove(tabPageSum);
        }

        /// <summary>
        /// Builds a table of 4 columns and 2 rows: three percentage columns (33/34/33) for sums,
        /// and a fixed scaled 40-pixel column with a calculator picture spanning both rows. Row 0
        /// holds captions and row 1 holds bold values. Labels are named Caption plus Label and
        /// Caption plus Sum, and RefreshSums looks them up by those names.
        /// </summary>
        private void CreateCompactSumsPanel()
        {
            panelSum.SuspendLayout();
            panelSum.Controls.Clear();

            TableLayoutPanel layout = new TableLayoutPanel
            {
                Dock = DockStyle.Fill,
                ColumnCount = 4,
                RowCount = 2,
                Margin = new Padding(0),
                Padding = new Padding(Schemas.Scale(8), Schemas.Scale(4), Schemas.Scale(4), Schemas.Scale(4)),
                BackColor = panelSum.BackColor
            };
            layout.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 33F));
            layout.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 34F));
            layout.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 33F));
            layout.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, Schemas.Scale(40)));
            layout.RowStyles.Add(new RowStyle(SizeType.Percent, 46F));
            layout.RowStyles.Add(new RowStyle(SizeType.Percent, 54F));
            panelSum.Controls.Add(layout);

            PictureBox pictureBox = new PictureBox
            {
                Image = Schemas.Image("calculator.png", 32, 32, true),
                Dock = DockStyle.Fill,
                SizeMode = PictureBoxSizeMode.CenterImage,
                Margin = new Padding(0),
                TabStop = false
            };
            // The picture opens the summary view only when the browser allows one.
            if (Browser.IsViewSummary)
            {
                pictureBox.Cursor = Cursors.Hand;
                pictureBox.Click += dataGridViewManager.ViewSummaryClick;
            }
            layout.Controls.Add(pictureBox, 3, 0);
            layout.SetRowSpan(pictureBox, 2);

            for (int index = 0; index < dataGridViewManager.GridSums.Count; index++)
            {
                GridSum sum = dataGridViewManager.GridSums[index];
                int column = GetCompactSumColumn(index);
                ContentAlignment captionAlignment = GetCompactSumCaptionAlignment(column);
                ContentAlignment valueAlignment = GetCompactSumValueAlignment(column);
                AddCompactSumLabel(layout, column, 0, sum.Caption + "Label", sum.Caption + ":", Font, captionAlignment);
                AddCompactSumLabel(layout, column, 1, sum.Caption + "Sum", sum.ToString(), new Font(Font.FontFamily, Schemas.TextScale(13), FontStyle.Bold), valueAlignment);
            }

            panelSum.ResumeLayout(true);
        }

        /// <summary>
        /// Maps sum order to table column. The first sum goes right (2), the second left (0) and
        /// the third in the middle (1). One sum therefore sits on the right, and two sums take the
        /// outer columns.
        /// </summary>
        private int GetCompactSumColumn(int index)
        {
            if (index == 0)
                return 2;
            if (index == 1)
                return 0;
            return 1;
        }

        /// <summary>
        /// Captions hug the bottom of their row, aligned left, center or right by column, so each
        /// caption sits directly above its top-aligned value.
        /// </summary>
        private ContentAlignment GetCompactSumCaptionAlignment(int column)
        {
            if (column == 0)
                return ContentAlignment.BottomLeft;
            if (column == 1)
                return ContentAlignment.BottomCenter;
            return ContentAlignment.BottomRight;
        }

        private ContentAlignment GetCompactSumValueAlignment(int column)
        {
            if (column == 0)
                return ContentAlignment.TopLeft;
            if (column == 1)
                return ContentAlignment.TopCenter;
            return ContentAlignment.TopRight;
        }

        /// <summary>
        /// The label fills its cell and clips long text with an ellipsis instead of growing. Its
        /// transparent background lets the table colour show through.
        /// </summary>
        private Label AddCompactSumLabel(TableLayoutPanel layout, int column, int row, string name, string text, Font font, ContentAlignment alignment)
        {
            Label label = new Label
            {
                Name = name,
                Text = text,
                Font = font,
                Dock = DockStyle.Fill,
                AutoSize = false,
                AutoEllipsis = true,
                TextAlign = alignment,
                BackColor = Color.Transparent,
                Margin = new Padding(Schemas.Scale(4), 0, Schemas.Scale(4), 0)
            };
            layout.Controls.Add(label, column, row);
            return label;
        }

        /// <summary>
        /// Without preview grids and with at most three sums, the tab control would hold only
        /// details. The list is therefore moved straight into panelBottom with a border, and the
        /// tab control is hidden. The hidden tab control is what allows panelDetailsSum to show in
        /// ShowTreeViewAndDetailsClick.
        /// </summary>
        private void CreateDetails()
        {
            if (Browser.Preview.Count == 0 && Browser.GridSums.Count <= 3)
            {
                listViewDetails.BorderStyle = BorderStyle.FixedSingle;
                panelBottom.Controls.Remove(tabControl);
                panelBottom.Controls.Add(listViewDetails);
                tabControl.Visible = false;
                tabControl.Enabled = false;
            }
            panelDetailsSum.Height = 6;
        }

        /// <summary>
        /// Adds one tab per preview grid, each with its own grid manager filling the page.
        /// LastTabControl is set first so the tab helpers target this tab control; the data is
        /// loaded later by TabControlSelectedIndexChanged.
        /// </summary>
        private void CreatePreview()
        {
            LastTabControl = tabControl;
            foreach (Grid grid in Browser.Preview)
            {
                AddTabPage(grid.Title, "");
                AddDataGridViewManager(0, 0, tabControl.Width, tabControl.Height, grid, false);
                LastTabPage.ImageIndex = AddToImageList(grid.ImageFileName);
                LastDataGridView.Dock = DockStyle.Fill;
                LastDataGridView.BorderStyle = BorderStyle.None;
            }
        }

        /// <summary>
        /// Raised by the grid manager when a just-saved row is hidden by the current view. The user
        /// is asked only when the filter banner is showing. On yes, all filters are cleared and
        /// Grid.Id is set to the saved id.
        /// </summary>
        public void InvisibleAfterChange(Int64 id)
        {
            if (panelFilter.Visible && Controller.QuestionYesNo("Filtrowanie widoku jest aktywne. Aktualnie zapisany wpis nie spełnia kryteriów filtrowania. Czy chcesz wyłączyć wszystkie filtry, aby widzieć zapisany wpis?"))
            {
                LabelFilterOffClick(null, null);
                dataGridViewManager.Grid.Id = id;
            }
        }

        /// <summary>
        /// Sets the browser and must run before the form loads. Order: the AfterSetBrowser hook,
        /// clearing columns, creating the grid manager and storing it in the grid's Tag (which
        /// AutoAdjustVisibleDataGridViews relies on), then chaining OnOpen and OnInformation. Name
        /// becomes Browser.Name and keys every per-user setting.
        /// </summary>
        public Browser Browser
        {
            set
            {
                browser = value;
                AfterSetBrowser();
                dataGridView.Columns.Clear();
                dataGridViewManager = new DataGridViewManager(browser, dataGridView, false);
                dataGridViewManager.InvisibleAfterChange += InvisibleAfterChange;
                dataGridView.Tag = dataGridViewManager;
                dataGridView.KeyPress += new KeyPressEventHandler(DataGridViewKeyPress);
                // Keeps the old OnOpen and installs AfterOpen, which calls the old handler first
                // and then refreshes this form.
                afterOpen = Browser.OnOpen;
                Browser.OnOpen = AfterOpen;
                // The refresh is posted with BeginInvoke so it runs on the form's thread. It is
                // skipped if the form is disposed or has no handle yet. The disposed check is
                // repeated inside because the form can close before the posted call runs.
                Browser.OnInformation = delegate()
                {
                    if (!IsDisposed && IsHandleCreated)
                        BeginInvoke(new Action(delegate()
                        {
                            if (!IsDisposed)
                                RefreshInformations();
                        }));
                };
                Name = Browser.Name;
                Text = Browser.Title;
            }
            get
            {
                return browser;
            }
        }

        public DataGridViewManager DataGridViewManager
        {
            get
            {
                return dataGridViewManager;
            }
        }

        /// <summary>
        /// Hook for derived forms, called after the browser is stored but before the grid manager
        /// exists.
        /// </summary>
        protected virtual void AfterSetBrowser()
        {

        }

        /// <summary>
        /// True only after EnableChoose has switched the form to picker mode.
        /// </summary>
        public bool IsEnableChoose
        {
            get
            {
                return panelChoose.Enabled;
            }
        }

        /// <summary>
        /// Runs after each open of the Browser. The saved handler goes first, then the status
        /// strip, sums and button states, all of which depend on the newly loaded data.
        /// </summary>
        private void AfterOpen()
        {
            afterOpen();
            RefreshInformations();
            RefreshSums();
            RefreshButtons();
        }

        /// <summary>
        /// Type-to-search from the grid. ASCII letters, digits and space are appended to the search
        /// box, and Backspace removes the last character only when the box is not empty. Focus then
        /// moves to the box with the caret at the end, and TextChanged applies the filter. Other
        /// characters, such as accented letters, stay with the grid.
        /// </summary>
        private void DataGridViewKeyPress(object sender, KeyPressEventArgs e)
        {
            if (((e.KeyChar >= 'a' && e.KeyChar <= 'z') ||
                (e.KeyChar >= 'A' && e.KeyChar <= 'Z') ||
                (e.KeyChar >= '0' && e.KeyChar <= '9') ||
                (e.KeyChar == ' ') ||
                (e.KeyChar == (char)Keys.Back) && textBoxSmallFilter.Text.Length > 0))
            {
                if (e.KeyChar == (char)Keys.Back && textBoxSmallFilter.Text.Length > 0)
                    textBoxSmallFilter.Text = textBoxSmallFilter.Text.Substring(0, textBoxSmallFilter.Text.Length - 1);
                else
                    textBoxSmallFilter.Text += e.KeyChar.ToString();
                textBoxSmallFilter.Focus();
                textBoxSmallFilter.SelectionStart = textBoxSmallFilter.Text.Length;
                textBoxSmallFilter.SelectionLength = 0;
            }
        }

        /// <summary>
        /// Enter in the search box opens the edit for the current row and marks the key as handled.
        /// </summary>
        private void ToolButtonSmallFilterKeyPress(object sender, KeyPressEventArgs e)
        {
            if (e.KeyChar == (char)Keys.Enter)
            {
                e.Handled = true;
                dataGridViewManager.UpdateClick(sender, e);
            }
        }

        /// <summary>
        /// Up and Down move focus to the grid and shift the selection by one row, stopping at the
        /// first and last row. Nothing happens on an empty grid. Enter accepts the row when the
        /// choose panel is visible.
        /// </summary>
        private void ToolButtonSmallFilterKeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Down || e.KeyCode == Keys.Up)
            {
                if (dataGridView.Rows.Count == 0) return;
                dataGridView.Focus();
                int selected = dataGridView.CurrentRow.Index;
                dataGridView.Rows[selected].Selected = false;
                if (e.KeyCode == Keys.Down && selected >= 0 && selected < dataGridView.Rows.Count - 1)
                    dataGridView.Rows[selected + 1].Selected = true;
                else if (e.KeyCode == Keys.Up && selected > 0 && selected < dataGridView.Rows.Count)
                    dataGridView.Rows[selected - 1].Selected = true;
            }
            else
                if (e.KeyCode == Keys.Enter && panelChoose.Visible)
                    ButtonAcceptClick(null, null);
        }

        /// <summary>
        /// Recomputes the whole layout from the View toggles and is called by all toggles and
        /// context entries. Layout is suspended and always resumed in finally. Afterwards the grids
        /// are resized and, when details are shown, proportional columns are refitted.
        /// </summary>
        private void ShowTreeViewAndDetailsClick(object sender, EventArgs e)
        {
            this.SuspendLayout();

            bool showDetails = toolStripMenuItemViewShowDetails.Checked;
            try
            {
                // The sums toggle counts only while enabled, which means one to three sums.
                bool showSums = toolStripMenuItemViewShowSums.Checked && toolStripMenuItemViewShowSums.Enabled;
                // When showing, the remembered height is restored (read from settings if none) and
                // raised to the minimum. Example: at Height 600 and scale 1 the minimum is 150, so
                // a remembered 120 becomes 150. When hiding, the current height is remembered and
                // the panel collapses to 0.
                if (showDetails)
                {
                    if (panelBottomVisibleHeight <= 0)
                        panelBottomVisibleHeight = Settings.ReadUserInt(Name, "SplitterBottom", GetDefaultPanelBottomHeight());
                    if (panelBottomVisibleHeight < GetMinimumPanelBottomHeight())
                        panelBottomVisibleHeight = GetMinimumPanelBottomHeight();
                    if (panelBottom.Height <= 0)
                        panelBottom.Height = panelBottomVisibleHeight;
                }
                else
                {
                    if (panelBottom.Height > 0)
                        panelBottomVisibleHeight = panelBottom.Height;
                    panelBottom.Height = 0;
                }
                panelBottom.Visible = showDetails;
                panelBottom.Enabled = showDetails;

                panelSumFrame.Visible = showSums;
                panelSumFrame.Enabled = panelSumFrame.Visible;

                splitterBottom.Visible = showDetails;
                splitterBottom.Enabled = showDetails;

                // The gap appears only between the stand-alone details list and the compact sums
                // frame.
                panelDetailsSum.Visible = (panelSumFrame.Visible && !tabControl.Visible);

                // A side panel and its splitter show when either of its two trees is checked.
                panelLeft.Visible = (toolStripMenuItemViewShowLeftTop.Checked ||
                    toolStripMenuItemViewShowLeftBottom.Checked);
                panelLeft.Enabled = panelLeft.Visible;
                splitterLeft.Visible = panelLeft.Visible;
                splitterLeft.Enabled = panelLeft.Visible;

                panelRight.Visible = (toolStripMenuItemViewShowRightTop.Checked ||
                    toolStripMenuItemViewShowRightBottom.Checked);
                panelRight.Enabled = panelRight.Visible;
                splitterRight.Visible = panelRight.Visible;
                splitterRight.Enabled = panelRight.Visible;

                treeViewLeftTop.Visible = toolStripMenuItemViewShowLeftTop.Checked;
                treeViewLeftTop.Enabled = treeViewLeftTop.Visible;
                treeViewLeftBottom.Visible = toolStripMenuItemViewShowLeftBottom.Checked;
                treeViewLeftBottom.Enabled = treeViewLeftBottom.Visible;
                // The middle splitter shows only when both trees are shown. A lone bottom tree
                // fills the panel; otherwise it docks at the bottom and the top tree fills the
                // rest.
                splitterLeftMiddle.Visible = (treeViewLeftTop.Visible && treeViewLeftBottom.Visible);
                if (!treeViewLeftTop.Visible && treeViewLeftBottom.Visible)
                    treeViewLeftBottom.Dock = DockStyle.Fill;
                else
                    treeViewLeftBottom.Dock = DockStyle.Bottom;

                treeViewRightTop.Visible = toolStripMenuItemViewShowRightTop.Checked;
                treeViewRightTop.Enabled = treeViewRightTop.Visible;
                treeViewRightBottom.Visible = toolStripMenuItemViewShowRightBottom.Checked;
                treeViewRightBottom.Enabled = treeViewRightBottom.Visible;
                splitterRightMiddle.Visible = (treeViewRightTop.Visible && treeViewRightBottom.Visible);
                if (!treeViewRightTop.Visible && treeViewRightBottom.Visible)
                    treeViewRightBottom.Dock = DockStyle.Fill;
                else
                    treeViewRightBottom.Dock = DockStyle.Bottom;
            }
            finally
            {
                this.ResumeLayout(true);
                this.PerformLayout();
            }

            ResizeDataGridViewAfterLayout(showDetails);
        }

        /// <summary>
        /// Example: collapsed with a remembered height of 220, it returns 220; visible at 240, it
        /// returns 240.
        /// </summary>
        private int GetPanelBottomHeightToSave()
        {
            if (panelBottom.Visible && panelBottom.Height > 0)
                return panelBottom.Height;

            if (panelBottomVisibleHeight > 0)
                return panelBottomVisibleHeight;

            return Settings.ReadUserInt(Name, "SplitterBottom", GetDefaultPanelBottomHeight());
        }

        /// <summary>
        /// Example: Height 600 gives 7800 / 45 = 173 by integer division, which beats 170 at scale
        /// 1. Height 900 gives 260.
        /// </summary>
        private int GetDefaultPanelBottomHeight()
        {
            return Math.Max(Schemas.Scale(170), this.Height * 13 / 45);
        }

        /// <summary>
        /// Example: Height 800 gives 200. At Height 480, the form minimum, the result is 120, so
        /// the scaled 150 wins.
        /// </summary>
        private int GetMinimumPanelBottomHeight()
        {
            return Math.Max(Schemas.Scale(150), this.Height / 4);
        }

        /// <summary>
        /// Columns are refitted only when the details panel is shown.
        /// </summary>
        private void ResizeDataGridViewAfterLayout(bool fitColumnsToAvailableWidth)
        {
            ResizeDataGridViews();
            if (fitColumnsToAvailableWidth)
                AutoAdjustVisibleDataGridViews(this);
        }

        /// <summary>
        /// Walks the control tree depth-first and skips hidden controls together with their
        /// children. Each grid whose Tag holds a DataGridViewManager is asked to refit if its
        /// columns are proportional.
        /// </summary>
        private void AutoAdjustVisibleDataGridViews(Control parent)
        {
            foreach (Control control in parent.Controls)
            {
                if (!control.Visible)
                    continue;
                AutoAdjustVisibleDataGridViews(control);
                if (control is DataGridView && (control as DataGridView).Tag is DataGridViewManager)
                    ((control as DataGridView).Tag as DataGridViewManager).AutoAdjustIfProportional();
            }
        }

        /// <summary>
        /// The sender's Tag is that tree's View toggle. Unchecking it and reapplying the layout
        /// hides the tree, and the View menu can bring it back.
        /// </summary>
        private void ShowContextTreeViewClick(object sender, EventArgs e)
        {
            ((sender as ToolStripMenuItem).Tag as ToolStripMenuItem).Checked = false;
            ShowTreeViewAndDetailsClick(sender, e);
        }

        private void CloseClick(object sender, EventArgs e)
        {
            CloseViewWindow();
        }

        /// <summary>
        /// The thin top line is hidden when the form is rendered inside another window. Focus
        /// starts in the grid so that typing goes to type-to-search.
        /// </summary>
        protected virtual void FormBrowserShown(object sender, EventArgs e)
        {
            panelTopLine.Visible = !IsInternalRender;
            panelTopLine.Enabled = !IsInternalRender;
            dataGridView.Focus();
        }

        /// <summary>
        /// Clamps the side and bottom panels against the main window's client size. Example: a
        /// client area of 1000 by 700 gives leftMax 680 and bottomMax 420, less the sums panel
        /// height when it is shown. With both side panels visible, one wider than 680 becomes 340.
        /// Negative limits stop further clamping. A bottom tree pushed above the top edge is moved
        /// back to 0.
        /// </summary>
        protected virtual void FormResize(object sender, EventArgs e)
        {
            if (FormController.FormMain.WindowState == FormWindowState.Minimized)
                return;
            int leftMax = FormController.FormMain.ClientSize.Width - 320;
            int bottomMax = FormController.FormMain.ClientSize.Height - 280;
            if (panelSum.Visible)
                bottomMax -= panelSum.Height;
            if (leftMax < 0) return;
            if (panelLeft.Visible && !panelRight.Visible && panelLeft.Width > leftMax)
                panelLeft.Width = leftMax;
            if (!panelLeft.Visible && panelRight.Visible && panelRight.Width > leftMax)
                panelRight.Width = leftMax;
            if (panelLeft.Visible && panelRight.Visible)
            {
                if (panelLeft.Width > leftMax)
                    panelLeft.Width = leftMax / 2;
                if (panelRight.Width > leftMax)
                    panelRight.Width = leftMax / 2;
            }
            if (bottomMax < 0) return;
            if (panelBottom.Visible && panelBottom.Height > bottomMax)
                panelBottom.Height = bottomMax;
            if (treeViewLeftTop.Visible && treeViewLeftBottom.Visible && treeViewLeftBottom.Top < 0)
            {
                treeViewLeftBottom.Top = 0;
                treeViewLeftBottom.Height = panelLeft.Height - 30;
            }
            if (treeViewRightTop.Visible && treeViewRightBottom.Visible && treeViewRightBottom.Top < 0)
            {
                treeViewRightBottom.Top = 0;
                treeViewRightBottom.Height = panelLeft.Height - 30;
            }
        }

        private void TreeViewAfterSelect(object sender, EventArgs e)
        {
            ShowPanelFilter();
        }

        /// <summary>
        /// Recomputes the sums after filter or selection changes. With more than three sums the tab
        /// list is updated; otherwise the compact labels are. FilteredValue is rebuilt from the
        /// rows matching the binding filter, each sum's Where and, with several selected rows, the
        /// selected ids. Sums without a column name are skipped.
        /// </summary>
        private void RefreshSums()
        {
            if (dataGridViewManager.GridSums.Count == 0)
                return;
            int maxWidth = 0;

            if (dataGridViewManager.GridSums.Count > 3)
            {
                listViewSum.BeginUpdate();
                // A per-sum Where forces filtered totals only when more than one row is selected.
                // Otherwise the search text alone decides.
                bool isWhere = false;
                foreach (GridSum gridSum in dataGridViewManager.Grid.GridSums)
                {
                    if (!String.IsNullOrEmpty(gridSum.Where))
                    {
                        isWhere = true;
                        break;
                    }
                }
                isWhere &= Browser.SelectedCount > 1;

                dataGridViewManager.GridSums.Filtered = (textBoxSmallFilter.Text.Length > 0 || isWhere);
                if (dataGridViewManager.GridSums.Filtered)
                {
                    dataGridViewManager.Grid.GridSums.FilteredReset();
                    foreach (GridSum gridSum in dataGridViewManager.Grid.GridSums)
                    {
                        // The binding filter, the sum's Where and the id list are joined with
                        // DataFunctions.And and In. The matching rows from DataTable.Select are
                        // then added into FilteredValue after FilteredReset.
                        string expression = DataFunctions.And(dataGridViewManager.BindingSource.Filter, gridSum.Where);
                        if (Browser.SelectedCount > 1)
                            expression = DataFunctions.And(expression,
                                DataFunctions.In(DataFunctions.Identity(Browser.TableName),
                                Browser.SelectedRowsIds));
                        foreach (DataRow dataRow in browser.DataTable.Select(expression))
                            if (gridSum.ColumnName != "")
                                gridSum.FilteredValue += Utils.ToDecimal(dataRow[gridSum.ColumnName]);
                    }
                }

                foreach (GridSum gridSum in dataGridViewManager.GridSums)
                {
                    foreach (ListViewItem listViewItem in listViewSum.Items)
                    {
                        if (listViewItem.Text == gridSum.Caption)
                        {
                            string text;
                            // In the tab, the filtered total takes precedence over the selection
                            // total, and then the full total. Column 1 width becomes the widest
                            // value plus 30 pixels.
                            if (dataGridViewManager.GridSums.Filtered)
                                text = Utils.ToCurrencyString(gridSum.FilteredValue, 2);
                            else if (Browser.SelectedCount > 1)
                                text = Utils.ToCurrencyString(gridSum.SelectedValue, 2);
                            else
                                text = Utils.ToCurrencyString(gridSum.Value, 2);
                            int width = TextRenderer.MeasureText(text, listViewSum.Font).Width;
                            if (width > maxWidth) maxWidth = width;
                            listViewItem.SubItems[1].Text = text;
                        }
                    }
                }

                listViewSum.Columns[1].Width = maxWidth + 30;
                listViewSum.EndUpdate();
            }
            else
            {
                panelSum.SuspendLayout();
                // In the compact panel, only the search text marks the sums as filtered.
                dataGridViewManager.GridSums.Filtered = (textBoxSmallFilter.Text.Length > 0);
                if (dataGridViewManager.GridSums.Filtered)
                {
                    dataGridViewManager.Grid.GridSums.FilteredReset();
                    foreach (GridSum gridSum in dataGridViewManager.Grid.GridSums)
                    {
                        string expression = DataFunctions.And(dataGridViewManager.BindingSource.Filter, gridSum.Where);
                        if (Browser.SelectedCount > 1)
                            expression = DataFunctions.And(expression,
                                DataFunctions.In(DataFunctions.Identity(Browser.TableName),
                                Browser.SelectedRowsIds));
                        foreach (DataRow dataRow in browser.DataTable.Select(expression))
                            if (gridSum.ColumnName != "")
                                gridSum.FilteredValue += Utils.ToDecimal(dataRow[gridSum.ColumnName]);
                    }
                }

                foreach (GridSum gridSum in dataGridViewManager.GridSums)
                {
                    Label labelSum = GetLabel(gridSum.Caption + "Sum");
                    Label labelCaption = GetLabel(gridSum.Caption + "Label");
                    if (labelSum != null && labelCaption != null)
                    {
                        labelSum.SuspendLayout();
                        labelCaption.SuspendLayout();
                        string text;
                        // Here the selection total takes precedence and is drawn in blue, while
                        // filtered and full totals are black. A non-empty Unit is appended after a
                        // space.
                        if (Browser.SelectedCount > 1)
                        {
                            labelCaption.ForeColor = System.Drawing.Color.FromArgb(20, 140, 235);
                            labelSum.ForeColor = System.Drawing.Color.FromArgb(20, 140, 235);
                            text = Utils.ToCurrencyString(gridSum.SelectedValue, 2);
                        }
                        else if (dataGridViewManager.GridSums.Filtered)
                        {
                            labelCaption.ForeColor = System.Drawing.Color.Black;
                            labelSum.ForeColor = System.Drawing.Color.Black;
                            text = Utils.ToCurrencyString(gridSum.FilteredValue, 2);
                        }
                        else
                        {
                            labelCaption.ForeColor = System.Drawing.Color.Black;
                            labelSum.ForeColor = System.Drawing.Color.Black;
                            text = Utils.ToCurrencyString(gridSum.Value, 2);
                        }
                        if (gridSum.Unit != "")
                            text += " " + gridSum.Unit;

                        labelSum.Text = text;
                        labelSum.ResumeLayout(false);
                        labelCaption.ResumeLayout(false);
                    }
                }

                panelSum.ResumeLayout(false);
                panelSum.PerformLayout();
            }
        }

        /// <summary>
        /// Rebuilds the status strip: a separator between entries, a caption ending in a colon with
        /// an optional 16-pixel icon, then the value in bold. Under a multi-database license,
        /// entries whose text starts with Identyfikator firmy open the rename dialog when clicked.
        /// The strip is hidden when there are no informations.
        /// </summary>
        private void RefreshInformations()
        {
            statusStrip.SuspendLayout();
            statusStrip.Items.Clear();
            bool first = true;
            foreach (GridInformation gridInformation in Browser.Informations)
            {
                if (!first)
                    statusStrip.Items.Add(new ToolStripSeparator());
                if (gridInformation.ImageFileName != "")
                {
                    if (gridInformation.Text.IndexOf("Identyfikator firmy") == 0 && Library.Data.License.IsMultiDataBase)
                        statusStrip.Items.Add(gridInformation.Text + ":", Schemas.Image(gridInformation.ImageFileName, 16, 16, true), DataBaseRenameClick);
                    else
                        statusStrip.Items.Add(gridInformation.Text + ":", Schemas.Image(gridInformation.ImageFileName, 16, 16, true));
                }
                else
                    statusStrip.Items.Add(gridInformation.Text + ":");
                ToolStripItem item;
                if (gridInformation.Text.IndexOf("Identyfikator firmy") == 0 && Library.Data.License.IsMultiDataBase)
                    item = statusStrip.Items.Add(gridInformation.Value, null, DataBaseRenameClick);
                else
                    item = statusStrip.Items.Add(gridInformation.Value);
                if (fontBold == null)
                    fontBold = new Font(item.Font.FontFamily, item.Font.Size, FontStyle.Bold);
                item.Font = fontBold;
                first = false;
            }
            statusStrip.Visible = !Browser.Informations.IsEmpty;
            statusStrip.Enabled = statusStrip.Visible;
            statusStrip.ResumeLayout(true);
        }

        /// <summary>
        /// Enables commands from ButtonsEnabled and the selection. Update needs exactly one
        /// selected row, paste needs a non-empty clipboard, and the summary needs rows in the data
        /// table. Option items are re-read from their Option each time, so caption, image, tooltip
        /// and highlight follow changes made by option handlers.
        /// </summary>
        private void RefreshButtons()
        {
            if (Browser.IsUpdate)
            {
                toolStripButtonUpdate.Enabled = dataGridViewManager.ButtonsEnabled && Browser.SelectedRows.Count == 1;
                toolStripMenuItemUpdate.Enabled = dataGridViewManager.ButtonsEnabled && Browser.SelectedRows.Count == 1;
            }
            if (Browser.IsDelete)
            {
                toolStripButtonDelete.Enabled = dataGridViewManager.ButtonsEnabled;
                toolStripMenuItemDelete.Enabled = dataGridViewManager.ButtonsEnabled;
            }
            if (Browser.IsPrint)
            {
                if (toolStripButtonPrint != null)
                    toolStripButtonPrint.Enabled = dataGridViewManager.ButtonsEnabled;
                if (toolStripDownButtonPrint != null)
                    toolStripDownButtonPrint.Enabled = dataGridViewManager.ButtonsEnabled;
                toolStripMenuItemPrint.Enabled = dataGridViewManager.ButtonsEnabled;
            }
            toolStripMenuItemCopy.Enabled = dataGridViewManager.ButtonsEnabled;
            if (Browser.IsPaste)
                toolStripMenuItemPaste.Enabled = !Library.Data.Clipboard.IsEmpty;
            if (Browser.IsSelectAll)
                toolStripMenuItemSelectAll.Enabled = dataGridViewManager.ButtonsEnabled;
            if (Browser.IsViewSummary)
                toolStripMenuItemViewSummary.Enabled = dataGridViewManager.ButtonsEnabled && Browser.DataTable.Rows.Count > 0;

            foreach (ToolStripItem toolStripItem in toolStrip.Items)
            {                
                if (toolStripItem.Tag is Option)
                {
                    Option option = toolStripItem.Tag as Option;
                    // Regular, check and radio options are always enabled. Other options are
                    // enabled unless they are context-bound and there is not exactly one selected
                    // row with buttons enabled.
                    switch (option.OptionAction)
                    {
                        case OptionActions.RegularOption:
                        case OptionActions.CheckOption:
                        case OptionActions.RadioOption: toolStripItem.Enabled = true; break;
                        default: toolStripItem.Enabled = (!option.IsContext || (dataGridViewManager.ButtonsEnabled && Browser.SelectedRows.Count == 1) || !option.IsContext); break;
                    }
                    toolStripItem.Text = option.Caption;
                    // Image size follows the item layout: 16 pixels beside text, 32 otherwise.
                    // Checked buttons get a highlighted background.
                    if (toolStripItem.TextImageRelation == TextImageRelation.ImageBeforeText)
                        toolStripItem.Image = Schemas.Image(option.ImageFileName, 16, 16, true);
                    else
                        toolStripItem.Image = Schemas.Image(option.ImageFileName, 32, 32, true);
                    toolStripItem.ToolTipText = option.ToolTip;
                    if (toolStripItem is ToolStripButton)
                    {
                        if (option.Check)
                            (toolStripItem as ToolStripButton).BackColor = SystemColors.GradientActiveCaption;
                        else
                            (toolStripItem as ToolStripButton).BackColor = Color.Transparent;
                    }
                }
            }

            foreach (ToolStripItem toolStripItem in toolStripMenuItemOptions.DropDownItems)
            {
                if (toolStripItem.Tag is Option)
                {
                    Option option = toolStripItem.Tag as Option;
                    switch (option.OptionAction)
                    {
                        case OptionActions.RegularOption:
                        case OptionActions.CheckOption:
                        case OptionActions.RadioOption: toolStripItem.Enabled = true; break;
                        default: toolStripItem.Enabled = (!option.IsContext || (dataGridViewManager.ButtonsEnabled && Browser.SelectedRows.Count == 1) || !option.IsContext); break;
                    }
                    // Menu entries show Description, while toolbar items show Caption.
                    toolStripItem.Text = option.Description;
                    if (toolStripItem.TextImageRelation == TextImageRelation.ImageBeforeText)
                        toolStripItem.Image = Schemas.Image(option.ImageFileName, 16, 16, true);
                    else
                        toolStripItem.Image = Schemas.Image(option.ImageFileName, 32, 32, true);
                    toolStripItem.ToolTipText = option.ToolTip;
                }
            }
        }

        /// <summary>
        /// Ignored while the form is being disposed, because the timer tick would touch controls.
        /// </summary>
        private void DataGridViewSelectionChanged(object sender, EventArgs e)
        {
            if (Disposing || IsDisposed) return;
            timerChange.Stop();
            timerChange.Start();
        }

        /// <summary>
        /// Runs once per burst of selection changes: buttons, the details list, sums, and then the
        /// preview tab for the current row.
        /// </summary>
        private void TimerTick(object sender, EventArgs e)
        {
            timerChange.Stop();
            RefreshButtons();
            listViewDetailsManager.Refresh();
            RefreshSums();
            TabControlSelectedIndexChanged(sender, e);
        }

        /// <summary>
        /// Only the preview grid on the selected tab is refreshed, using the current Browser.Id.
        /// Other tabs load when they are chosen.
        /// </summary>
        private void TabControlSelectedIndexChanged(object sender, EventArgs e)
        {
            foreach (Grid grid in Browser.Preview)
            {
                if (GetDataGridViewManager(grid.Name, 0).DataGridView.Parent == tabControl.SelectedTab)
                {
                    Browser.Preview.Refresh(grid, Browser.Id);
                }
            }
        }

        /// <summary>
        /// Forwards the activation to the main form.
        /// </summary>
        private void FormBrowserActivated(object sender, EventArgs e)
        {
            FormController.FormMain.FormMainActivated(sender, e);
        }

        /// <summary>
        /// Switches the form to picker mode. It shows Accept, Close and the menu bar, and makes
        /// double-click and Enter in the grid accept the row instead of editing it. Each call adds
        /// another KeyDown handler.
        /// </summary>
        public void EnableChoose()
        {
            panelChoose.Enabled = true;
            panelChoose.Visible = true;
            statusStrip.SizingGrip = false;
            MainMenuStrip.Enabled = true;
            MainMenuStrip.Visible = true;
            dataGridView.DoubleClick -= dataGridViewManager.UpdateClick;
            dataGridView.DoubleClick += ButtonAcceptClick;
            dataGridView.KeyDown += new KeyEventHandler(DataGridViewKeyDown);
        }

        /// <summary>
        /// SuppressKeyPress keeps Enter from also moving the grid to the next row.
        /// </summary>
        private void DataGridViewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Enter)
            {
                e.SuppressKeyPress = true;
                ButtonAcceptClick(null, null);
            }
        }

        /// <summary>
        /// Resets each tree to its first node and clears the search text while LockedOpen is true,
        /// so these changes do not each reopen the data. After unlocking, the grid opens once if
        /// any tree has nodes. InvisibleAfterChange also calls this with null arguments.
        /// </summary>
        private void LabelFilterOffClick(object sender, EventArgs e)
        {            
            Browser.LockedOpen = true; // zablokuj otwieranie
            if (treeViewLeftTop.Nodes.Count > 0)
                (treeViewLeftTop.Tag as TreeViewManager).SelectSingleNode(treeViewLeftTop.Nodes[0]);
            if (treeViewLeftBottom.Nodes.Count > 0)
                (treeViewLeftBottom.Tag as TreeViewManager).SelectSingleNode(treeViewLeftBottom.Nodes[0]);
            if (treeViewRightTop.Nodes.Count > 0)
                (treeViewRightTop.Tag as TreeViewManager).SelectSingleNode(treeViewRightTop.Nodes[0]);
            if (treeViewRightBottom.Nodes.Count > 0)
                (treeViewRightBottom.Tag as TreeViewManager).SelectSingleNode(treeViewRightBottom.Nodes[0]);
            textBoxSmallFilter.Text = "";
            Browser.LockedOpen= false; // odblokuj otwieranie
            if (treeViewLeftTop.Nodes.Count > 0 || treeViewLeftBottom.Nodes.Count > 0 || treeViewRightTop.Nodes.Count > 0 || treeViewRightBottom.Nodes.Count > 0)
                Browser.OpenGrid();    // i otwórz
            ShowPanelFilter();
        }

        /// <summary>
        /// The banner shows when any tree has a node other than its first one selected, or when the
        /// search box has text. The first node counts as no filter.
        /// </summary>
        public void ShowPanelFilter()
        {
            panelFilter.Visible = ((treeViewLeftTop.SelectedNode != null && treeViewLeftTop.SelectedNode != treeViewLeftTop.Nodes[0]) ||
                (treeViewLeftBottom.SelectedNode != null && treeViewLeftBottom.SelectedNode != treeViewLeftBottom.Nodes[0]) ||
                (treeViewRightTop.SelectedNode != null && treeViewRightTop.SelectedNode != treeViewRightTop.Nodes[0]) ||
                (treeViewRightBottom.SelectedNode != null && treeViewRightBottom.SelectedNode != treeViewRightBottom.Nodes[0]) ||
                (textBoxSmallFilter.Text != ""));
            panelFilter.Enabled = panelFilter.Visible;
        }

        /// <summary>
        /// Reloads the data; AfterOpen then refreshes buttons, sums and the status strip.
        /// </summary>
        public void RefreshClick(object sender, EventArgs e)
        {
            Browser.Open();
        }

        /// <summary>
        /// After a rename, the company list, the Browser informations and the status strip are
        /// rebuilt. The dialog is disposed in either case.
        /// </summary>
        private void DataBaseRenameClick(object sender, EventArgs e)
        {
            FormDataBaseRename form = new FormDataBaseRename();
            form.ShowDialog();
            if (form.DialogResult == DialogResult.OK)
            {
                AddDataBaseList();
                Browser.SetInformation();
                RefreshInformations();
            }
            form.Dispose();
        }

        /// <summary>
        /// A new database only needs the company list rebuilt.
        /// </summary>
        private void DataBaseAddClick(object sender, EventArgs e)
        {
            FormDataBaseAdd form = new FormDataBaseAdd();
            form.ShowDialog();
            if (form.DialogResult == DialogResult.OK)
            {
                FormMessageBox.Information("Firma została utworzona.");
                AddDataBaseList();
            }
            form.Dispose();
        }

        /// <summary>
        /// Drops characters from the end of the padded text until it fits the label. Example: text
        /// measuring 400 pixels on a 300-pixel label loses trailing spaces and letters one at a
        /// time until it measures 300 or less. An empty string always ends the loop.
        /// </summary>
        private void ResizeLabelFilter(object sender, EventArgs e)
        {
            string text = "     FILTROWANIE WIDOKU JEST WŁĄCZONE     ";
            int width = TextRenderer.MeasureText(text, labelFilter.Font).Width;
            while (width > labelFilter.Width && text.Length > 0)
            {
                text = text.Substring(0, text.Length - 1);
                width = TextRenderer.MeasureText(text, labelFilter.Font).Width;
            }
            labelFilter.Text = text;
        }

        /// <summary>
        /// Clearing fires TextChanged, which reapplies the filter, and focus returns to the grid.
        /// </summary>
        private void ButtonClearSmallFilterClick(object sender, EventArgs e)
        {
            textBoxSmallFilter.Clear();
            dataGridView.Focus();
        }

        /// <summary>
        /// With nothing selected, Accept does nothing and the form stays open.
        /// </summary>
        protected override void ButtonAcceptClick(object sender, EventArgs e)
        {
            if (Browser.SelectedCount == 0)
                return;
            base.ButtonAcceptClick(sender, e);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// fontBold is disposed after the base disposal has disposed the controls that use it.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
            if (disposing && fontBold != null)
                fontBold.Dispose();
        }

        /// <summary>
        /// Layout of the controls. Docking is applied in reverse of the Controls.Add order, so the
        /// top strips dock first, and dataGridView, added first, fills the remaining centre. The
        /// menu bar, Options menu, choose panel, filter banner, sums frame and bottom panel start
        /// hidden and are shown by code. The timers run at 100 ms for selection and 750 ms for
        /// search.
        /// </summary>
        protected void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.menuStrip = new System.Windows.Forms.MenuStrip();
            this.toolStripMenuItemData = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItemEdit = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItemView = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItemOptions = new ToolStripMenuItem();
            this.toolStripMenuItemHelp = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStrip = new System.Windows.Forms.ToolStrip();
            this.labelSmallFilter = new System.Windows.Forms.ToolStripLabel();
            this.textBoxSmallFilter = new System.Windows.Forms.ToolStripTextBox();
            this.buttonClearSmallFilter = new System.Windows.Forms.ToolStripButton();
            this.panelChoose = new System.Windows.Forms.Panel();
            this.panelChooseTopLine = new System.Windows.Forms.Panel();
            this.buttonClose = new System.Windows.Forms.Button();
            this.buttonAccept = new System.Windows.Forms.Button();
            this.panelRight = new System.Windows.Forms.Panel();
            this.treeViewRightTop = new System.Windows.Forms.TreeView();
            this.splitterRightMiddle = new System.Windows.Forms.Splitter();
            this.treeViewRightBottom = new System.Windows.Forms.TreeView();
            this.panelLeft = new System.Windows.Forms.Panel();
            this.treeViewLeftTop = new System.Windows.Forms.TreeView();
            this.splitterLeftMiddle = new System.Windows.Forms.Splitter();
            this.treeViewLeftBottom = new System.Windows.Forms.TreeView();
            this.splitterRight = new System.Windows.Forms.Splitter();
            this.splitterLeft = new System.Windows.Forms.Splitter();
            this.panelTopLine = new System.Windows.Forms.Panel();
            this.timerChange = new System.Windows.Forms.Timer(this.components);
            this.timerFilter = new System.Windows.Forms.Timer(this.components);
            this.panelFilter = new System.Windows.Forms.Panel();
            this.panelFilterTop = new System.Windows.Forms.Panel();
            this.labelFilterOff = new System.Windows.Forms.Label();
            this.labelFilter = new System.Windows.Forms.Label();
            this.panelSumFrame = new System.Windows.Forms.Panel();
            this.panelSum = new System.Windows.Forms.Panel();
            this.panelDetailsSum = new System.Windows.Forms.Panel();
            this.panelBottom = new System.Windows.Forms.Panel();
            this.tabControl = new System.Windows.Forms.TabControl();
            this.tabPageDetails = new System.Windows.Forms.TabPage();
            this.listViewDetails = new System.Windows.Forms.ListView();
            this.columnHeaderField = new System.Windows.Forms.ColumnHeader();
            this.columnHeaderValue = new System.Windows.Forms.ColumnHeader();
            this.tabPageSum = new System.Windows.Forms.TabPage();
            this.listViewSum = new System.Windows.Forms.ListView();
            this.columnHeaderLabel = new System.Windows.Forms.ColumnHeader();
            this.columnHeaderSum = new System.Windows.Forms.ColumnHeader();
            this.splitterBottom = new System.Windows.Forms.Splitter();
            this.dataGridView = new System.Windows.Forms.DataGridView();
            this.statusStrip = new System.Windows.Forms.StatusStrip();
            this.menuStrip.SuspendLayout();
            this.toolStrip.SuspendLayout();
            this.panelChoose.SuspendLayout();
            this.panelRight.SuspendLayout();
            this.panelLeft.SuspendLayout();
            this.panelFilter.SuspendLayout();
            this.panelSumFrame.SuspendLayout();
            this.panelBottom.SuspendLayout();
            this.tabControl.SuspendLayout();
            this.tabPageDetails.SuspendLayout();
            this.tabPageSum.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView)).BeginInit();
            this.SuspendLayout();
            // 
            // menuStrip
            // 
            this.menuStrip.Enabled = false;
            this.menuStrip.ImageScalingSize = new System.Drawing.Size(20, 20);
            this.menuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripMenuItemData,
            this.toolStripMenuItemEdit,
            this.toolStripMenuItemView,
            this.toolStripMenuItemOptions,
            this.toolStripMenuItemHelp});
            this.menuStrip.Location = new System.Drawing.Point(0, 0);
            this.menuStrip.Name = "menuStrip";
            this.menuStrip.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
            this.menuStrip.Size = new System.Drawing.Size(1045, 28);
            this.menuStrip.TabIndex = 0;
            this.menuStrip.Visible = false;
            // 
            // toolStripMenuItemData
            // 
            this.toolStripMenuItemData.Name = "toolStripMenuItemData";
            this.toolStripMenuItemData.Size = new System.Drawing.Size(58, 24);
            this.toolStripMenuItemData.Text = "&Dane";
            // 
            // toolStripMenuItemEdit
            // 
            this.toolStripMenuItemEdit.Name = "toolStripMenuItemEdit";
            this.toolStripMenuItemEdit.Size = new System.Drawing.Size(66, 24);
            this.toolStripMenuItemEdit.Text = "&Edycja";
            // 
            // toolStripMenuItemView
            // 
            this.toolStripMenuItemView.Name = "toolStripMenuItemView";
            this.toolStripMenuItemView.Size = new System.Drawing.Size(66, 24);
            this.toolStripMenuItemView.Text = "&Widok";
            // 
            // toolStripMenuItemOptions
            // 
            this.toolStripMenuItemOptions.Enabled = false;
            this.toolStripMenuItemOptions.Name = "toolStripMenuItemOptions";
            this.toolStripMenuItemOptions.Size = new System.Drawing.Size(62, 24);
            this.toolStripMenuItemOptions.Text = "&Opcje";
            this.toolStripMenuItemOptions.Visible = false;
            // 
            // toolStripMenuItemHelp
            // 
            this.toolStripMenuItemHelp.Name = "toolStripMenuItemHelp";
            this.toolStripMenuItemHelp.Size = new System.Drawing.Size(68, 24);
            this.toolStripMenuItemHelp.Text = "&Pomoc";
            // 
            // toolStrip
            // 
            this.toolStrip.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.toolStrip.ImageScalingSize = new System.Drawing.Size(48, 48);
            this.toolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.labelSmallFilter,
            this.textBoxSmallFilter,
            this.buttonClearSmallFilter});
            this.toolStrip.Location = new System.Drawing.Point(0, 1);
            this.toolStrip.Name = "toolStrip";
            this.toolStrip.Size = new System.Drawing.Size(1045, 27);
            this.toolStrip.TabIndex = 2;
            // 
            // labelSmallFilter
            // 
            this.labelSmallFilter.Name = "labelSmallFilter";
            this.labelSmallFilter.Size = new System.Drawing.Size(54, 24);
            this.labelSmallFilter.Text = "Znajdź";
            this.labelSmallFilter.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // textBoxSmallFilter
            // 
            this.textBoxSmallFilter.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.textBoxSmallFilter.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.textBoxSmallFilter.Name = "textBoxSmallFilter";
            this.textBoxSmallFilter.Size = new System.Drawing.Size(199, 27);
            this.textBoxSmallFilter.Control.MinimumSize = new System.Drawing.Size(199, 0);
            this.textBoxSmallFilter.KeyDown += new System.Windows.Forms.KeyEventHandler(this.ToolButtonSmallFilterKeyDown);
            this.textBoxSmallFilter.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.ToolButtonSmallFilterKeyPress);
            this.textBoxSmallFilter.TextChanged += new System.EventHandler(this.ToolStripTextBoxSmallFilterTextChanged);
            this.textBoxSmallFilter.GotFocus += new System.EventHandler(this.ToolStripTextBoxSmallFilterGotFocus);
            this.textBoxSmallFilter.LostFocus += new System.EventHandler(this.ToolStripTextBoxSmallFilterLostFocus);
            // 
            // buttonClearSmallFilter
            // 
            this.buttonClearSmallFilter.AutoSize = false;
            this.buttonClearSmallFilter.ImageAlign = System.Drawing.ContentAlignment.TopLeft;
            this.buttonClearSmallFilter.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.SizeToFit;
            this.buttonClearSmallFilter.ToolTipText = "Kliknij, aby skasować wyszukiwanie";
            this.buttonClearSmallFilter.Size = new System.Drawing.Size(27, 27);
            this.buttonClearSmallFilter.Name = "buttonClearSmallFilter";
            this.buttonClearSmallFilter.Click += new System.EventHandler(this.ButtonClearSmallFilterClick);
            // 
            // panelChoose
            // 
            this.panelChoose.Controls.Add(this.panelChooseTopLine);
            this.panelChoose.Controls.Add(this.buttonClose);
            this.panelChoose.Controls.Add(this.buttonAccept);
            this.panelChoose.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panelChoose.Enabled = false;
            this.panelChoose.Location = new System.Drawing.Point(0, 618);
            this.panelChoose.Margin = new System.Windows.Forms.Padding(4);
            this.panelChoose.Name = "panelChoose";
            this.panelChoose.Size = new System.Drawing.Size(1045, 50);
            this.panelChoose.TabIndex = 12;
            this.panelChoose.Visible = false;
            // 
            // panelChooseTopLine
            // 
            this.panelChooseTopLine.BackColor = System.Drawing.SystemColors.ActiveBorder;
            this.panelChooseTopLine.Dock = System.Windows.Forms.DockStyle.Top;
            this.panelChooseTopLine.Location = new System.Drawing.Point(0, 0);
            this.panelChooseTopLine.Margin = new System.Windows.Forms.Padding(4);
            this.panelChooseTopLine.Name = "panelChooseTopLine";
            this.panelChooseTopLine.Size = new System.Drawing.Size(1045, 1);
            this.panelChooseTopLine.TabIndex = 2;
            // 
            // buttonClose
            // 
            this.buttonClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonClose.Location = new System.Drawing.Point(119, 10);
            this.buttonClose.Margin = new System.Windows.Forms.Padding(4);
            this.buttonClose.Name = "buttonClose";
            this.buttonClose.Size = new System.Drawing.Size(100, 31);
            this.buttonClose.TabIndex = 1;
            this.buttonClose.Text = "&Zamknij";
            this.buttonClose.UseVisualStyleBackColor = true;
            // 
            // buttonAccept
            // 
            this.buttonAccept.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.buttonAccept.Location = new System.Drawing.Point(11, 10);
            this.buttonAccept.Margin = new System.Windows.Forms.Padding(4);
            this.buttonAccept.Name = "buttonAccept";
            this.buttonAccept.Size = new System.Drawing.Size(100, 31);
            this.buttonAccept.TabIndex = 0;
            this.buttonAccept.Text = "&Wybierz";
            this.buttonAccept.UseVisualStyleBackColor = true;
            this.buttonAccept.Click += new System.EventHandler(this.ButtonAcceptClick);
            // 
            // panelRight
            // 
            this.panelRight.Controls.Add(this.treeViewRightTop);
            this.panelRight.Controls.Add(this.splitterRightMiddle);
            this.panelRight.Controls.Add(this.treeViewRightBottom);
            this.panelRight.Dock = System.Windows.Forms.DockStyle.Right;
            this.panelRight.Location = new System.Drawing.Point(832, 28);
            this.panelRight.Margin = new System.Windows.Forms.Padding(4);
            this.panelRight.Name = "panelRight";
            this.panelRight.Size = new System.Drawing.Size(213, 590);
            this.panelRight.TabIndex = 11;
            // 
            // treeViewRightTop
            // 
            this.treeViewRightTop.Dock = System.Windows.Forms.DockStyle.Fill;
            this.treeViewRightTop.Location = new System.Drawing.Point(0, 0);
            this.treeViewRightTop.Margin = new System.Windows.Forms.Padding(4);
            this.treeViewRightTop.Name = "treeViewRightTop";
            this.treeViewRightTop.Size = new System.Drawing.Size(213, 323);
            this.treeViewRightTop.TabIndex = 1;
            // 
            // splitterRightMiddle
            // 
            this.splitterRightMiddle.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.splitterRightMiddle.Location = new System.Drawing.Point(0, 323);
            this.splitterRightMiddle.Margin = new System.Windows.Forms.Padding(4);
            this.splitterRightMiddle.Name = "splitterRightMiddle";
            this.splitterRightMiddle.Size = new System.Drawing.Size(213, 6);
            this.splitterRightMiddle.TabIndex = 23;
            this.splitterRightMiddle.TabStop = false;
            // 
            // treeViewRightBottom
            // 
            this.treeViewRightBottom.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.treeViewRightBottom.Location = new System.Drawing.Point(0, 329);
            this.treeViewRightBottom.Margin = new System.Windows.Forms.Padding(4);
            this.treeViewRightBottom.Name = "treeViewRightBottom";
            this.treeViewRightBottom.Size = new System.Drawing.Size(213, 261);
            this.treeViewRightBottom.TabIndex = 2;
            // 
            // panelLeft
            // 
            this.panelLeft.Controls.Add(this.treeViewLeftTop);
            this.panelLeft.Controls.Add(this.splitterLeftMiddle);
            this.panelLeft.Controls.Add(this.treeViewLeftBottom);
            this.panelLeft.Dock = System.Windows.Forms.DockStyle.Left;
            this.panelLeft.Location = new System.Drawing.Point(0, 28);
            this.panelLeft.Margin = new System.Windows.Forms.Padding(4);
            this.panelLeft.Name = "panelLeft";
            this.panelLeft.Size = new System.Drawing.Size(96, 590);
            this.panelLeft.TabIndex = 3;
            // 
            // treeViewLeftTop
            // 
            this.treeViewLeftTop.Dock = System.Windows.Forms.DockStyle.Fill;
            this.treeViewLeftTop.Location = new System.Drawing.Point(0, 0);
            this.treeViewLeftTop.Margin = new System.Windows.Forms.Padding(4);
            this.treeViewLeftTop.Name = "treeViewLeftTop";
            this.treeViewLeftTop.Size = new System.Drawing.Size(96, 323);
            this.treeViewLeftTop.TabIndex = 1;
            this.treeViewLeftTop.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.TreeViewAfterSelect);
            // 
            // splitterLeftMiddle
            // 
            this.splitterLeftMiddle.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.splitterLeftMiddle.Location = new System.Drawing.Point(0, 323);
            this.splitterLeftMiddle.Margin = new System.Windows.Forms.Padding(4);
            this.splitterLeftMiddle.Name = "splitterLeftMiddle";
            this.splitterLeftMiddle.Size = new System.Drawing.Size(96, 6);
            this.splitterLeftMiddle.TabIndex = 23;
            this.splitterLeftMiddle.TabStop = false;
            // 
            // treeViewLeftBottom
            // 
            this.treeViewLeftBottom.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.treeViewLeftBottom.Location = new System.Drawing.Point(0, 329);
            this.treeViewLeftBottom.Margin = new System.Windows.Forms.Padding(4);
            this.treeViewLeftBottom.Name = "treeViewLeftBottom";
            this.treeViewLeftBottom.Size = new System.Drawing.Size(96, 261);
            this.treeViewLeftBottom.TabIndex = 2;
            // 
            // splitterRight
            // 
            this.splitterRight.Dock = System.Windows.Forms.DockStyle.Right;
            this.splitterRight.Location = new System.Drawing.Point(825, 28);
            this.splitterRight.Margin = new System.Windows.Forms.Padding(4);
            this.splitterRight.Name = "splitterRight";
            this.splitterRight.Size = new System.Drawing.Size(7, 590);
            this.splitterRight.TabIndex = 10;
            this.splitterRight.TabStop = false;
            // 
            // splitterLeft
            // 
            this.splitterLeft.Location = new System.Drawing.Point(96, 28);
            this.splitterLeft.Margin = new System.Windows.Forms.Padding(4);
            this.splitterLeft.Name = "splitterLeft";
            this.splitterLeft.Size = new System.Drawing.Size(7, 590);
            this.splitterLeft.TabIndex = 4;
            this.splitterLeft.TabStop = false;
            // 
            // panelTopLine
            // 
            this.panelTopLine.BackColor = System.Drawing.Color.Silver;
            this.panelTopLine.Dock = System.Windows.Forms.DockStyle.Top;
            this.panelTopLine.Location = new System.Drawing.Point(0, 0);
            this.panelTopLine.Margin = new System.Windows.Forms.Padding(4);
            this.panelTopLine.Name = "panelTopLine";
            this.panelTopLine.Size = new System.Drawing.Size(1045, 1);
            this.panelTopLine.TabIndex = 39;
            // 
            // timerChange
            // 
            this.timerChange.Interval = 100;
            this.timerChange.Tick += new System.EventHandler(this.TimerTick);
            // 
            // timerFilter
            // 
            this.timerFilter.Interval = 750;
            this.timerFilter.Tick += new System.EventHandler(this.TimerFilterTick);
            // 
            // panelFilter
            // 
            this.panelFilter.Controls.Add(this.panelFilterTop);
            this.panelFilter.Controls.Add(this.labelFilterOff);
            this.panelFilter.Controls.Add(this.labelFilter);
            this.panelFilter.Dock = System.Windows.Forms.DockStyle.Top;
            this.panelFilter.Enabled = false;
            this.panelFilter.Location = new System.Drawing.Point(103, 28);
            this.panelFilter.Margin = new System.Windows.Forms.Padding(4);
            this.panelFilter.Name = "panelFilter";
            this.panelFilter.Size = new System.Drawing.Size(722, 30);
            this.panelFilter.TabIndex = 5;
            this.panelFilter.Visible = false;
            // 
            // panelFilterTop
            // 
            this.panelFilterTop.BackColor = System.Drawing.Color.Silver;
            this.panelFilterTop.Dock = System.Windows.Forms.DockStyle.Top;
            this.panelFilterTop.Location = new System.Drawing.Point(0, 0);
            this.panelFilterTop.Margin = new System.Windows.Forms.Padding(4);
            this.panelFilterTop.Name = "panelFilterTop";
            this.panelFilterTop.Size = new System.Drawing.Size(722, 1);
            this.panelFilterTop.TabIndex = 2;
            // 
            // labelFilterOff
            // 
            this.labelFilterOff.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.labelFilterOff.ImageAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.labelFilterOff.Location = new System.Drawing.Point(530, 0);
            this.labelFilterOff.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.labelFilterOff.Name = "labelFilterOff";
            this.labelFilterOff.Size = new System.Drawing.Size(192, 28);
            this.labelFilterOff.TabIndex = 1;
            this.labelFilterOff.Text = "Wyłącz wszystkie filtry";
            this.labelFilterOff.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.labelFilterOff.Click += new System.EventHandler(this.LabelFilterOffClick);
            // 
            // labelFilter
            // 
            this.labelFilter.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.labelFilter.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.labelFilter.ForeColor = System.Drawing.Color.Red;
            this.labelFilter.ImageAlign = System.Drawing.ContentAlignment.BottomLeft;
            this.labelFilter.Location = new System.Drawing.Point(0, 0);
            this.labelFilter.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.labelFilter.Name = "labelFilter";
            this.labelFilter.Size = new System.Drawing.Size(722, 28);
            this.labelFilter.TabIndex = 0;
            this.labelFilter.Text = "FILTROWANIE WIDOKU JEST WŁĄCZONE";
            this.labelFilter.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.labelFilter.Resize += new System.EventHandler(this.ResizeLabelFilter);
            // 
            // panelSumFrame
            // 
            this.panelSumFrame.BackColor = System.Drawing.Color.LightGray;
            this.panelSumFrame.Controls.Add(this.panelSum);
            this.panelSumFrame.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panelSumFrame.Enabled = false;
            this.panelSumFrame.ForeColor = System.Drawing.Color.Silver;
            this.panelSumFrame.Location = new System.Drawing.Point(103, 547);
            this.panelSumFrame.Margin = new System.Windows.Forms.Padding(4);
            this.panelSumFrame.Name = "panelSumFrame";
            this.panelSumFrame.Size = new System.Drawing.Size(721, 71);
            this.panelSumFrame.TabIndex = 40;
            this.panelSumFrame.Visible = false;
            // 
            // panelSum
            // 
            this.panelSum.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.panelSum.BackColor = System.Drawing.SystemColors.Control;
            this.panelSum.ForeColor = System.Drawing.SystemColors.ControlText;
            this.panelSum.Location = new System.Drawing.Point(1, 1);
            this.panelSum.Margin = new System.Windows.Forms.Padding(4);
            this.panelSum.Name = "panelSum";
            this.panelSum.Size = new System.Drawing.Size(719, 68);
            this.panelSum.TabIndex = 0;
            // 
            // panelDetailsSum
            // 
            this.panelDetailsSum.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panelDetailsSum.Location = new System.Drawing.Point(103, 541);
            this.panelDetailsSum.Margin = new System.Windows.Forms.Padding(4);
            this.panelDetailsSum.Name = "panelDetailsSum";
            this.panelDetailsSum.Size = new System.Drawing.Size(722, 6);
            this.panelDetailsSum.TabIndex = 42;
            // 
            // panelBottom
            // 
            this.panelBottom.Controls.Add(this.tabControl);
            this.panelBottom.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panelBottom.Enabled = false;
            this.panelBottom.Location = new System.Drawing.Point(103, 356);
            this.panelBottom.Margin = new System.Windows.Forms.Padding(4);
            this.panelBottom.Name = "panelBottom";
            this.panelBottom.Size = new System.Drawing.Size(722, 185);
            this.panelBottom.TabIndex = 45;
            this.panelBottom.Visible = false;
            // 
            // tabControl
            // 
            this.tabControl.Alignment = System.Windows.Forms.TabAlignment.Bottom;
            this.tabControl.Controls.Add(this.tabPageDetails);
            this.tabControl.Controls.Add(this.tabPageSum);
            this.tabControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabControl.Location = new System.Drawing.Point(0, 0);
            this.tabControl.Margin = new System.Windows.Forms.Padding(4);
            this.tabControl.Name = "tabControl";
            this.tabControl.SelectedIndex = 0;
            this.tabControl.Size = new System.Drawing.Size(722, 185);
            this.tabControl.TabIndex = 42;
            // 
            // tabPageDetails
            // 
            this.tabPageDetails.BackColor = System.Drawing.SystemColors.Control;
            this.tabPageDetails.Controls.Add(this.listViewDetails);
            this.tabPageDetails.Location = new System.Drawing.Point(4, 4);
            this.tabPageDetails.Margin = new System.Windows.Forms.Padding(0);
            this.tabPageDetails.Name = "tabPageDetails";
            this.tabPageDetails.Size = new System.Drawing.Size(714, 156);
            this.tabPageDetails.TabIndex = 0;
            this.tabPageDetails.Text = "Szczegóły";
            // 
            // listViewDetails
            // 
            this.listViewDetails.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.listViewDetails.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeaderField,
            this.columnHeaderValue});
            this.listViewDetails.Dock = System.Windows.Forms.DockStyle.Fill;
            this.listViewDetails.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.listViewDetails.FullRowSelect = true;
            this.listViewDetails.GridLines = true;
            this.listViewDetails.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
            this.listViewDetails.HideSelection = false;
            this.listViewDetails.Location = new System.Drawing.Point(0, 0);
            this.listViewDetails.Margin = new System.Windows.Forms.Padding(4);
            this.listViewDetails.MultiSelect = false;
            this.listViewDetails.Name = "listViewDetails";
            this.listViewDetails.Size = new System.Drawing.Size(714, 156);
            this.listViewDetails.TabIndex = 7;
            this.listViewDetails.UseCompatibleStateImageBehavior = false;
            this.listViewDetails.View = System.Windows.Forms.View.Details;
            // 
            // columnHeaderField
            // 
            this.columnHeaderField.Text = "";
            // 
            // columnHeaderValue
            // 
            this.columnHeaderValue.Text = "";
            // 
            // tabPageSum
            // 
            this.tabPageSum.Controls.Add(this.listViewSum);
            this.tabPageSum.Location = new System.Drawing.Point(4, 4);
            this.tabPageSum.Margin = new System.Windows.Forms.Padding(0);
            this.tabPageSum.Name = "tabPageSum";
            this.tabPageSum.Size = new System.Drawing.Size(714, 156);
            this.tabPageSum.TabIndex = 1;
            this.tabPageSum.Text = "Podsumowanie";
            this.tabPageSum.UseVisualStyleBackColor = true;
            // 
            // listViewSum
            // 
            this.listViewSum.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.listViewSum.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeaderLabel,
            this.columnHeaderSum});
            this.listViewSum.Dock = System.Windows.Forms.DockStyle.Fill;
            this.listViewSum.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.listViewSum.FullRowSelect = true;
            this.listViewSum.GridLines = true;
            this.listViewSum.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
            this.listViewSum.HideSelection = false;
            this.listViewSum.Location = new System.Drawing.Point(0, 0);
            this.listViewSum.Margin = new System.Windows.Forms.Padding(4);
            this.listViewSum.MultiSelect = false;
            this.listViewSum.Name = "listViewSum";
            this.listViewSum.Size = new System.Drawing.Size(714, 156);
            this.listViewSum.TabIndex = 27;
            this.listViewSum.UseCompatibleStateImageBehavior = false;
            this.listViewSum.View = System.Windows.Forms.View.Details;
            // 
            // columnHeaderSum
            // 
            this.columnHeaderSum.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // splitterBottom
            // 
            this.splitterBottom.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.splitterBottom.Location = new System.Drawing.Point(103, 350);
            this.splitterBottom.Margin = new System.Windows.Forms.Padding(4);
            this.splitterBottom.Name = "splitterBottom";
            this.splitterBottom.Size = new System.Drawing.Size(722, 6);
            this.splitterBottom.TabIndex = 46;
            this.splitterBottom.TabStop = false;
            // 
            // dataGridView
            // 
            this.dataGridView.ColumnHeadersHeight = 29;
            this.dataGridView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dataGridView.Location = new System.Drawing.Point(103, 58);
            this.dataGridView.Margin = new System.Windows.Forms.Padding(4);
            this.dataGridView.Name = "dataGridView";
            this.dataGridView.RowHeadersWidth = 51;
            this.dataGridView.Size = new System.Drawing.Size(722, 292);
            this.dataGridView.TabIndex = 47;
            // 
            // statusStrip
            // 
            this.statusStrip.ImageScalingSize = new System.Drawing.Size(20, 20);
            this.statusStrip.Location = new System.Drawing.Point(0, 668);
            this.statusStrip.Name = "statusStrip";
            this.statusStrip.Padding = new System.Windows.Forms.Padding(1, 0, 19, 0);
            this.statusStrip.Size = new System.Drawing.Size(1045, 22);
            this.statusStrip.TabIndex = 3;
            this.statusStrip.Text = "";
            this.statusStrip.SizingGrip = false;
            this.statusStrip.BackColor = System.Drawing.SystemColors.ButtonFace;

            // 
            // FormBrowser
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1045, 690);
            this.Controls.Add(this.dataGridView);
            this.Controls.Add(this.splitterBottom);
            this.Controls.Add(this.panelFilter);
            this.Controls.Add(this.panelBottom);
            this.Controls.Add(this.panelDetailsSum);
            this.Controls.Add(this.panelSumFrame);
            this.Controls.Add(this.splitterLeft);
            this.Controls.Add(this.splitterRight);
            this.Controls.Add(this.panelLeft);
            this.Controls.Add(this.panelRight);
            this.Controls.Add(this.statusStrip);
            this.Controls.Add(this.panelChoose);
            this.Controls.Add(this.toolStrip);
            this.Controls.Add(this.panelTopLine);
            this.Controls.Add(this.menuStrip);
            this.MainMenuStrip = this.menuStrip;
            this.Margin = new System.Windows.Forms.Padding(4);
            this.MinimizeBox = false;
            this.Name = "FormBrowser";
            this.Text = "FormBrowser";
            this.MinimumSize = new System.Drawing.Size(640, 480);
            this.Activated += new System.EventHandler(this.FormBrowserActivated);
            this.Shown += new System.EventHandler(this.FormBrowserShown);
            this.Resize += new System.EventHandler(this.FormResize);
            this.menuStrip.ResumeLayout(false);
            this.menuStrip.PerformLayout();
            this.toolStrip.ResumeLayout(false);
            this.toolStrip.PerformLayout();
            this.panelChoose.ResumeLayout(false);
            this.panelRight.ResumeLayout(false);
            this.panelLeft.ResumeLayout(false);
            this.panelFilter.ResumeLayout(false);
            this.panelSumFrame.ResumeLayout(false);
            this.panelBottom.ResumeLayout(false);
            this.tabControl.ResumeLayout(false);
            this.tabPageDetails.ResumeLayout(false);
            this.tabPageSum.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
