/*
 * A window that shows a Tree data object as a tree view, with a docked bottom panel of tabs and a
 * status strip of summary values. The Tree property must be set before the form loads: its setter
 * opens the tree and builds the TreeViewManager, which FormLoad then wires into the toolbar, the
 * menus and the details list. On each selection change the edit buttons are enabled or disabled,
 * the details list is refreshed, and the timer is restarted. When the timer ticks, only the
 * preview grid on the visible tab is reloaded. The selected tab, the splitter position and the
 * details toggle are saved per tree name in user settings.
 */
using Galnevex.Library.Data;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Galnevex.WinForms {
	public class FormTree : FormView {
        private Tree tree;
        private TreeViewManager treeViewManager;
        private ListViewDetailsManager listViewDetailsManager;
        /// <summary>
        /// The update, delete and print items stay null unless the matching tree flag is set, so
        /// every later use checks that flag first.
        /// </summary>
        private ToolStripButton toolStripButtonUpdate;
        private ToolStripButton toolStripButtonDelete;
        private ToolStripButton toolStripButtonPrint;
        private ToolStripMenuItem toolStripMenuItemUpdate;
        private ToolStripMenuItem toolStripMenuItemDelete;
        private ToolStripMenuItem toolStripMenuItemPrint;
        private ToolStripMenuItem toolStripMenuItemLastUsingDataBases;
        private ToolStripMenuItem toolStripMenuItemCopy;
        private ToolStripMenuItem toolStripMenuItemPaste;
        private ToolStripMenuItem toolStripMenuItemViewShowDetails;
        /// <summary>
        /// A bold font is created once from the first status value and shared across refreshes;
        /// Dispose releases it.
        /// </summary>
        private Font fontBold;

        private System.ComponentModel.IContainer components = null;
		public ToolStrip toolStrip;
		private ToolStripTextBox textBoxSmallFilter;
		private ToolStripLabel labelSmallFilter;
		public MenuStrip menuStrip;
		private ToolStripMenuItem toolStripMenuItemData;
		private ToolStripMenuItem toolStripMenuItemEdit;
		private ToolStripMenuItem toolStripMenuItemView;
		private ToolStripMenuItem toolStripMenuItemOptions;
		private ToolStripMenuItem toolStripMenuItemHelp;
		private TreeView treeView;
		private ListView listViewDetails;
		private ColumnHeader columnHeaderField;
		private ColumnHeader columnHeaderValue;
		private Splitter splitterBottom;
		public Panel panelChoose;
		private Button buttonClose;
		private Button buttonAccept;
		private Panel panelDetailsSum;
		private TabControl tabControl;
		private TabPage tabPageDetails;
		private Panel panelTopLine;
		/// <summary>
		/// Acts as a one-shot delay: TimerTick stops it, and each selection change restarts it.
		/// </summary>
		private System.Windows.Forms.Timer timer;
		private Panel panelChooseTopLine;
		private StatusStrip statusStrip;

		public FormTree() {
			InitializeComponent();
			// Overrides the 500 ms interval set in InitializeComponent, so the preview refresh
			// runs on the next message loop pass after the selection settles.
			timer.Interval = 1;
			Width = 800;
			Height = 600;
		}

		/// <summary>
		/// Depends on Tree having been assigned, since treeViewManager must exist for the details
		/// manager and the click handlers.
		/// </summary>
		protected override void FormLoad(object sender, EventArgs e) {
			base.FormLoad(sender, e);

			SetIcon(Tree.ImageFileName);

			tabControl.ImageList = LastImageList;
			// The shared image list's icon size is scaled from 16 pixels so tab icons match the
			// display scaling.
			tabControl.ImageList.ImageSize = new Size(Schemas.Scale(16), Schemas.Scale(16));

			listViewDetailsManager = new ListViewDetailsManager(treeViewManager, listViewDetails);
			treeView.AfterSelect += new TreeViewEventHandler(TreeViewAfterSelect);
			tabPageDetails.ImageIndex = AddToImageList("details.png");

			Schemas.FontScale(menuStrip);
			Schemas.FontScale(statusStrip);

			Schemas.ResizeFonts(toolStrip);
			Schemas.ResizeFonts(tabControl);

			if(tree.IsInsert) {
				AddToolStripButton(toolStrip, "&Dodaj", "Kliknij, aby dodać nowy wpis...", "insert.png", new EventHandler(treeViewManager.InsertClick));
				AddToolStripMenuItem(toolStripMenuItemData, "&Dodaj...", "insert.png", new EventHandler(treeViewManager.InsertClick), "N, Control");
			}
			if(tree.IsUpdate) {
				toolStripButtonUpdate = AddToolStripButton(toolStrip, "&Zmień", "Kliknij, aby edytować zaznaczone wpisy...", "update.png", new EventHandler(treeViewManager.UpdateClick));
				toolStripMenuItemUpdate = AddToolStripMenuItem(toolStripMenuItemData, "&Zmień...", "update.png", new EventHandler(treeViewManager.UpdateClick), "F2");
			}
			if(tree.IsDelete) {
				toolStripButtonDelete = AddToolStripButton(toolStrip, "&Usuń", "Kliknij, aby usunąć zaznaczone wpisy...", "delete.png", new EventHandler(treeViewManager.DeleteClick));
				toolStripMenuItemDelete = AddToolStripMenuItem(toolStripMenuItemData, "&Usuń...", "delete.png", new EventHandler(treeViewManager.DeleteClick), "Delete");
			}
			// The separator is added only when at least one edit action was added, so the toolbar
			// never starts with a bare separator.
			if(tree.IsInsert||tree.IsUpdate||tree.IsDelete) {
				AddToolStripSeparator(toolStrip);
				AddToolStripMenuSeparator(toolStripMenuItemData);
			}
			if(tree.IsPrint) {
				toolStripButtonPrint = AddToolStripButton(toolStrip, "D&rukuj", "Kliknij, aby wydrukować...", "print.png", new EventHandler(treeViewManager.PrintClick));
				// The Tag carries the main print definition, which PrintClick reads from its
				// sender.
				toolStripButtonPrint.Tag = tree.PrintItems.MainPrint;
				toolStripMenuItemPrint = AddToolStripMenuItem(toolStripMenuItemData, "D&rukuj...", "print.png", new EventHandler(treeViewManager.PrintClick), "P, Control");
				toolStripMenuItemPrint.Tag = tree.PrintItems.MainPrint;
				AddToolStripMenuSeparator(toolStripMenuItemData);
			}
			AddToolStripMenuItem(toolStripMenuItemData, "&Rejestr operacji...", "operations.png", new EventHandler(OperationRegisterClick), "");
			AddToolStripMenuSeparator(toolStripMenuItemData);

			AddToolStripMenuItem(toolStripMenuItemData, "&Eksport danych...", "export.png", new EventHandler(ExportClick), "");
			AddToolStripMenuItem(toolStripMenuItemData, "&Import danych...", "import.png", new EventHandler(ImportClick), "");
			AddToolStripMenuSeparator(toolStripMenuItemData);
			// The list of other databases exists only under a multi-database licence; otherwise
			// toolStripMenuItemLastUsingDataBases stays null.
			if(Galnevex.Library.Data.License.IsMultiDataBase) {
				toolStripMenuItemLastUsingDataBases = AddToolStripMenuItem(toolStripMenuItemData, "I&nne firmy...", "database.png", null, "");
				AddDataBaseList();
				AddToolStripMenuSeparator(toolStripMenuItemData);
			}
			AddToolStripMenuItem(toolStripMenuItemData, "Aktywuj program...", "register.png", new EventHandler(RegisterClick), "");
			AddToolStripMenuSeparator(toolStripMenuItemData);
			AddToolStripButton(toolStrip, "&Pomoc", "Kliknij, aby dowiedzieć się więcej o tym oknie...", "help.png", new EventHandler(HelpContextClick)).Alignment = ToolStripItemAlignment.Right;
			AddToolStripMenuItem(toolStripMenuItemData, "&Zamknij", "close.png", new EventHandler(CloseClick), "F4, Alt");

			toolStripMenuItemCopy = AddToolStripMenuItem(toolStripMenuItemEdit, "&Kopiuj", "copy.png", new EventHandler(treeViewManager.CopyClick), "C, Control");
			if(tree.IsPaste) toolStripMenuItemPaste = AddToolStripMenuItem(toolStripMenuItemEdit, "W&klej", "paste.png", new EventHandler(treeViewManager.PasteClick), "V, Control");
			toolStripMenuItemViewShowDetails = AddToolStripMenuItem(toolStripMenuItemView, "Pokazuj szczegóły", null, new EventHandler(ShowDetailsClick), "");
			toolStripMenuItemViewShowDetails.CheckOnClick = true;
			AddToolStripMenuSeparator(toolStripMenuItemView);
			AddToolStripMenuItem(toolStripMenuItemView, "Dostosowywanie &widoku...", "windowpreferences.png", new EventHandler(treeViewManager.PreferencesClick), "W, Control");

			AddToolStripMenuItem(toolStripMenuItemHelp, "Pomoc - Spis &treści...", "help.png", new EventHandler(HelpClick), "F1");
			AddToolStripMenuItem(toolStripMenuItemHelp, "Pomoc - " + tree.Title, "help.png", new EventHandler(HelpContextClick), "Alt, F1");
			AddToolStripMenuItem(toolStripMenuItemHelp, "Pomoc - FAQ", "help.png", new EventHandler(HelpFAQClick), "Alt, F");
			AddToolStripMenuSeparator(toolStripMenuItemHelp);

			AddToolStripMenuItem(toolStripMenuItemHelp, "Idź do strony &www producenta programu...", "www.png", new EventHandler(GoToWebsiteClick), "");
			AddToolStripMenuSeparator(toolStripMenuItemHelp);
			AddToolStripMenuItem(toolStripMenuItemHelp, "Zamów usługi &dodatkowe...", "extensions.png", new EventHandler(BuyExtensionsClick), "");
			AddToolStripMenuSeparator(toolStripMenuItemHelp);
			AddToolStripMenuItem(toolStripMenuItemHelp, "Zaproponuj &nową funkcjonalność...", "proposition.png", new EventHandler(SuggestNewOptionClick), "");
			AddToolStripMenuItem(toolStripMenuItemHelp, "Zgłoś &błąd...", "bug.png", new EventHandler(ReportMistakeClick), "");
			AddToolStripMenuSeparator(toolStripMenuItemHelp);
			AddToolStripMenuItem(toolStripMenuItemHelp, "Aktualizacja programu...", "upgrade.png", new EventHandler(FormController.FormMain.UpgradeClick), "");
			AddToolStripMenuSeparator(toolStripMenuItemHelp);
			AddToolStripMenuItem(toolStripMenuItemHelp, "O &programie...", "about.png", new EventHandler(AboutClick), "Alt, A");

			LastTabControl = tabControl;
			// LastTabControl must be set first so AddTabPage puts each preview grid on its own tab
			// after Details. Each grid is sized to the tab control, then docked to fill its page.
			foreach(Grid grid in tree.Preview) {
				AddTabPage(grid.Title, "");
				AddDataGridViewManager(0, 0, tabControl.Width, tabControl.Height, grid, false);
				LastTabPage.ImageIndex = AddToImageList(grid.ImageFileName);
				LastDataGridView.Dock = DockStyle.Fill;
				LastDataGridView.BorderStyle = BorderStyle.None;
			}
			// The Options menu is hidden and disabled in the designer and is shown only when the
			// tree has options.
			if(tree.Options.Count>0) {
				AddToolStripSeparator(toolStrip);
				toolStripMenuItemOptions.Visible = true;
				toolStripMenuItemOptions.Enabled = true;
			}
			// Each option gets a toolbar button and a menu item, each tagged with the option, so
			// FormController.OptionClick can tell which one was used.
			foreach(Option option in tree.Options) {
				AddToolStripButton(toolStrip, option.Caption, option.ToolTip, option.ImageFileName, new EventHandler(FormController.OptionClick));
				LastToolStripButton.Tag = option;
				AddToolStripMenuItem(toolStripMenuItemOptions, option.Description, option.ImageFileName, new EventHandler(FormController.OptionClick), option.ShortCut);
				LastToolStripMenuItem.Tag = option;
			}

			// Drops the last entry of the tree's context menu. It requires that a menu is already
			// attached and holds at least one item; an empty collection makes RemoveAt throw.
			treeView.ContextMenuStrip.Items.RemoveAt(treeView.ContextMenuStrip.Items.Count-1);

			tabControl.SelectedIndex = Settings.ReadUserInt(Name, "TabControl.SelectedIndex", 0);
			// By default details are shown only when there are more than two tabs, meaning Details
			// plus at least two preview grids. With one grid there are 2 tabs, so the default is
			// false.
			toolStripMenuItemViewShowDetails.Checked = Settings.ReadUserBool(Name, "ShowDetails", tabControl.TabCount>2);

			RefreshInformations();
			// Applies the restored check state to the panel and splitter, since setting Checked
			// does not raise Click.
			ShowDetailsClick(sender, e);
		}

		/// <summary>
		/// Rebuilds the status strip from tree.Informations: each item becomes a label followed by
		/// its value in bold, with separators between items.
		/// </summary>
		private void RefreshInformations() {
			statusStrip.Items.Clear();
			bool isFirst = true;
			foreach(GridInformation gridInformation in tree.Informations) {
				if(!isFirst) statusStrip.Items.Add(new ToolStripSeparator());
				if(gridInformation.ImageFileName!="") statusStrip.Items.Add(gridInformation.Text+":", Schemas.Image(gridInformation.ImageFileName, 16, 16, true));
				else statusStrip.Items.Add(gridInformation.Text + ":");
				ToolStripItem item = statusStrip.Items.Add(gridInformation.Value);
				if(fontBold==null) fontBold = new Font(item.Font.FontFamily, item.Font.Size, FontStyle.Bold);
				item.Font = fontBold;
				isFirst = false;
			}
			// With no information items the strip is hidden and disabled.
			statusStrip.Visible = !tree.Informations.IsEmpty;
			statusStrip.Enabled = statusStrip.Visible;
		}

		protected override void LoadSettings() {
			// Defaults to a fifth of the form height, for example 600 / 5 = 120 pixels with the
			// constructor's size.
			splitterBottom.SplitPosition = Settings.ReadUserInt(Name, "SplitterBottom", Height/5);
		}

		protected override void SaveSettings() {
			base.SaveSettings();
			tree.SaveSettings();
			Settings.WriteUserInt(Name, "TabControl.SelectedIndex", tabControl.SelectedIndex);
			Settings.WriteUserInt(Name, "SplitterBottom", splitterBottom.SplitPosition);
			Settings.WriteUserBool(Name, "ShowDetails", toolStripMenuItemViewShowDetails.Checked);
		}

		/// <summary>
		/// Clears and rebuilds the database submenu, so it can be called again after a database is
		/// added or renamed without duplicating items.
		/// </summary>
		private void AddDataBaseList() {
			toolStripMenuItemLastUsingDataBases.DropDownItems.Clear();
			AddToolStripMenuItem(toolStripMenuItemLastUsingDataBases, "&Dodaj...", "insert.png", new EventHandler(DataBaseAddClick), "");
			AddToolStripMenuItem(toolStripMenuItemLastUsingDataBases, "&Zmień nazwę...", "update.png", new EventHandler(DataBaseRenameClick), "");
			AddToolStripMenuSeparator(toolStripMenuItemLastUsingDataBases);
			DataBaseManager.CreateDataBasesList();
			foreach(DataBaseItem dataBaseItem in DataBaseManager.DataBaseItems) {
				ToolStripMenuItem toolStripMenuItem = AddToolStripMenuItem(toolStripMenuItemLastUsingDataBases, dataBaseItem.Name, null, new EventHandler(DataBaseClick), "");
				// Ticks the entry whose file is the currently open database; the Tag holds the
				// item for DataBaseClick.
				toolStripMenuItem.Checked = dataBaseItem.FileName==DataBase.FileName;
				toolStripMenuItem.Tag = dataBaseItem;
			}
			AddToolStripMenuSeparator(toolStripMenuItemLastUsingDataBases);
			AddToolStripMenuItem(toolStripMenuItemLastUsingDataBases, "Przełącz &firmę...", "database.png", new EventHandler(DataBaseChangeClick), "");
		}

		public Tree Tree {
			get {
				return tree;
			}
			// Opening the tree and creating its manager here is what FormLoad relies on. Name also
			// becomes the key under which this form's settings are stored.
			set {
				tree = value;
				tree.Open();
				treeViewManager = new TreeViewManager(tree, treeView, true);
				Name = tree.Name;
				Text = tree.Title;
			}
		}

		private void CloseClick(object sender, EventArgs e) {
			CloseViewWindow();
		}

		/// <summary>
		/// Only items that were actually created are touched, which is why each block is guarded by
		/// its flag. Paste depends on the clipboard, not on the selection.
		/// </summary>
		private void TreeViewAfterSelect(object sender, TreeViewEventArgs e) {
			if(tree.IsUpdate) {
				toolStripButtonUpdate.Enabled = treeViewManager.ButtonsEnabled;
				toolStripMenuItemUpdate.Enabled = treeViewManager.ButtonsEnabled;
			}
			if(tree.IsDelete) {
				toolStripButtonDelete.Enabled = treeViewManager.ButtonsEnabled;
				toolStripMenuItemDelete.Enabled = treeViewManager.ButtonsEnabled;
			}
			if(tree.IsPrint) {
				toolStripButtonPrint.Enabled = treeViewManager.ButtonsEnabled;
				toolStripMenuItemPrint.Enabled = treeViewManager.ButtonsEnabled;
			}
			toolStripMenuItemCopy.Enabled = treeViewManager.ButtonsEnabled;
			if(tree.IsPaste) toolStripMenuItemPaste.Enabled = !Galnevex.Library.Data.Clipboard.IsEmpty;
			// Stopping before starting restarts the delay, so quick successive selections cause a
			// single preview refresh.
			timer.Stop();
			listViewDetailsManager.Refresh();
			timer.Start();
		}

		private void FormTreeShown(object sender, EventArgs e) {
			// The top border line is hidden when IsInternalRender is set.
			panelTopLine.Visible = !IsInternalRender;
			panelTopLine.Enabled = !IsInternalRender;
			treeView.Focus();
		}

		private void FormResize(object sender, EventArgs e) {
			// Caps the details panel at half the form height, for example 300 pixels on a
			// 600-pixel form.
			panelDetailsSum.MaximumSize = new Size(Width, Height/2);
		}

		/// <summary>
		/// Stops itself so each restart produces one refresh. Only the grid whose view sits on the
		/// selected tab is reloaded for tree.SelectedConditional; grids on hidden tabs are skipped.
		/// </summary>
		private void TimerTick(object sender, EventArgs e) {
			timer.Stop();
			foreach(Grid grid in tree.Preview) {
				if(GetDataGridViewManager(grid.Name, 0).DataGridView.Parent==tabControl.SelectedTab) tree.Preview.Refresh(grid, tree.SelectedConditional);
			}
		}

		/// <summary>
		/// CheckOnClick flips Checked before Click is raised, so this reads the new state. The
		/// splitter follows the panel so no splitter is left without a panel.
		/// </summary>
		private void ShowDetailsClick(object sender, EventArgs e) {
			panelDetailsSum.Visible = toolStripMenuItemViewShowDetails.Checked;
			panelDetailsSum.Enabled = panelDetailsSum.Visible;
			splitterBottom.Visible = panelDetailsSum.Visible;
			splitterBottom.Enabled = panelDetailsSum.Visible;
		}

		/// <summary>
		/// Turns the form into a picker: it shows the accept and close buttons and the menu, which
		/// start hidden and disabled, and makes a double-click accept the node instead of running
		/// UpdateClick.
		/// </summary>
		public void EnableChoose() {
			panelChoose.Enabled = true;
			panelChoose.Visible = true;
			MainMenuStrip.Enabled = true;
			MainMenuStrip.Visible = true;
			treeView.DoubleClick -= new EventHandler(treeViewManager.UpdateClick);
			treeView.DoubleClick += new EventHandler(ButtonAcceptClick);
		}

		/// <summary>
		/// The list is rebuilt only when the dialog returns OK. The dialog is disposed explicitly
		/// because forms shown with ShowDialog are not disposed when closed.
		/// </summary>
		private void DataBaseAddClick(object sender, EventArgs e) {
			FormDataBaseAdd formDataBaseAdd = new FormDataBaseAdd();
			formDataBaseAdd.ShowDialog();
			if(formDataBaseAdd.DialogResult==DialogResult.OK) {
				FormMessageBox.Information("Firma została utworzona.");
				AddDataBaseList();
			}
			formDataBaseAdd.Dispose();
		}

		/// <summary>
		/// Also wired to statusStrip.ItemClicked, so clicking any status item opens the rename
		/// dialog. After a rename, the tree's information is reloaded and the status strip redrawn
		/// so the new name appears.
		/// </summary>
		private void DataBaseRenameClick(object sender, EventArgs e) {
			FormDataBaseRename formDataBaseRename = new FormDataBaseRename();
			formDataBaseRename.ShowDialog();
			if(formDataBaseRename.DialogResult==DialogResult.OK) {
				AddDataBaseList();
				tree.SetInformation();
				RefreshInformations();
			}
			formDataBaseRename.Dispose();
		}

		protected override void Dispose(bool disposing) {
			if(disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
			// The shared bold font is released only on an explicit dispose, and only if
			// RefreshInformations created it.
			if(disposing && fontBold!=null) fontBold.Dispose();
		}

		/// <summary>
		/// Designer layout. The tree view is added first with Fill, so it takes the space left by
		/// the docked strips and panels added after it. The menu and the choose panel start hidden
		/// until EnableChoose.
		/// </summary>
		private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            this.toolStrip = new System.Windows.Forms.ToolStrip();
            this.textBoxSmallFilter = new System.Windows.Forms.ToolStripTextBox();
            this.labelSmallFilter = new System.Windows.Forms.ToolStripLabel();
            this.menuStrip = new System.Windows.Forms.MenuStrip();
            this.toolStripMenuItemData = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItemEdit = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItemView = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItemOptions = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItemHelp = new System.Windows.Forms.ToolStripMenuItem();
            this.panelChoose = new System.Windows.Forms.Panel();
            this.panelChooseTopLine = new System.Windows.Forms.Panel();
            this.buttonClose = new System.Windows.Forms.Button();
            this.buttonAccept = new System.Windows.Forms.Button();
            this.panelDetailsSum = new System.Windows.Forms.Panel();
            this.tabControl = new System.Windows.Forms.TabControl();
            this.tabPageDetails = new System.Windows.Forms.TabPage();
            this.listViewDetails = new System.Windows.Forms.ListView();
            this.columnHeaderField = new System.Windows.Forms.ColumnHeader();
            this.columnHeaderValue = new System.Windows.Forms.ColumnHeader();
            this.splitterBottom = new System.Windows.Forms.Splitter();
            this.treeView = new System.Windows.Forms.TreeView();
            this.statusStrip = new System.Windows.Forms.StatusStrip();
            this.panelTopLine = new System.Windows.Forms.Panel();
            this.timer = new System.Windows.Forms.Timer(this.components);
            this.toolStrip.SuspendLayout();
            this.menuStrip.SuspendLayout();
            this.panelChoose.SuspendLayout();
            this.panelDetailsSum.SuspendLayout();
            this.tabControl.SuspendLayout();
            this.tabPageDetails.SuspendLayout();
            this.SuspendLayout();
            // 
            // toolStrip
            // 
            this.toolStrip.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.toolStrip.ImageScalingSize = new System.Drawing.Size(48, 48);
            this.toolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.textBoxSmallFilter,
            this.labelSmallFilter});
            this.toolStrip.Location = new System.Drawing.Point(0, 1);
            this.toolStrip.Name = "toolStrip";
            this.toolStrip.Size = new System.Drawing.Size(1045, 25);
            this.toolStrip.TabIndex = 7;
            // 
            // textBoxSmallFilter
            // 
            this.textBoxSmallFilter.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.textBoxSmallFilter.Enabled = false;
            this.textBoxSmallFilter.Name = "textBoxSmallFilter";
            this.textBoxSmallFilter.Size = new System.Drawing.Size(132, 27);
            this.textBoxSmallFilter.Visible = false;
            // 
            // labelSmallFilter
            // 
            this.labelSmallFilter.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.labelSmallFilter.Enabled = false;
            this.labelSmallFilter.Name = "labelSmallFilter";
            this.labelSmallFilter.Size = new System.Drawing.Size(54, 22);
            this.labelSmallFilter.Text = "Znajdź";
            this.labelSmallFilter.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.labelSmallFilter.Visible = false;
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
            this.menuStrip.Padding = new System.Windows.Forms.Padding(8, 2, 0, 2);
            this.menuStrip.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
            this.menuStrip.Size = new System.Drawing.Size(1045, 30);
            this.menuStrip.TabIndex = 6;
            this.menuStrip.Visible = false;
            // 
            // toolStripMenuItemData
            // 
            this.toolStripMenuItemData.Name = "toolStripMenuItemData";
            this.toolStripMenuItemData.Size = new System.Drawing.Size(58, 26);
            this.toolStripMenuItemData.Text = "&Dane";
            // 
            // toolStripMenuItemEdit
            // 
            this.toolStripMenuItemEdit.Name = "toolStripMenuItemEdit";
            this.toolStripMenuItemEdit.Size = new System.Drawing.Size(66, 26);
            this.toolStripMenuItemEdit.Text = "&Edycja";
            // 
            // toolStripMenuItemView
            // 
            this.toolStripMenuItemView.Name = "toolStripMenuItemView";
            this.toolStripMenuItemView.Size = new System.Drawing.Size(66, 26);
            this.toolStripMenuItemView.Text = "&Widok";
            // 
            // toolStripMenuItemOptions
            // 
            this.toolStripMenuItemOptions.Enabled = false;
            this.toolStripMenuItemOptions.Name = "toolStripMenuItemOptions";
            this.toolStripMenuItemOptions.Size = new System.Drawing.Size(62, 26);
            this.toolStripMenuItemOptions.Text = "&Opcje";
            this.toolStripMenuItemOptions.Visible = false;
            // 
            // toolStripMenuItemHelp
            // 
            this.toolStripMenuItemHelp.Name = "toolStripMenuItemHelp";
            this.toolStripMenuItemHelp.Size = new System.Drawing.Size(68, 26);
            this.toolStripMenuItemHelp.Text = "&Pomoc";
            // 
            // panelChoose
            // 
            this.panelChoose.Controls.Add(this.panelChooseTopLine);
            this.panelChoose.Controls.Add(this.buttonClose);
            this.panelChoose.Controls.Add(this.buttonAccept);
            this.panelChoose.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panelChoose.Enabled = false;
            this.panelChoose.Location = new System.Drawing.Point(0, 640);
            this.panelChoose.Margin = new System.Windows.Forms.Padding(4);
            this.panelChoose.Name = "panelChoose";
            this.panelChoose.Size = new System.Drawing.Size(1045, 50);
            this.panelChoose.TabIndex = 30;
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
            this.panelChooseTopLine.TabIndex = 3;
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
            this.buttonAccept.Location = new System.Drawing.Point(11, 10);
            this.buttonAccept.Margin = new System.Windows.Forms.Padding(4);
            this.buttonAccept.Name = "buttonAccept";
            this.buttonAccept.Size = new System.Drawing.Size(100, 31);
            this.buttonAccept.TabIndex = 0;
            this.buttonAccept.Text = "&Wybierz";
            this.buttonAccept.UseVisualStyleBackColor = true;
            this.buttonAccept.Click += new System.EventHandler(this.ButtonAcceptClick);
            // 
            // panelDetailsSum
            // 
            this.panelDetailsSum.Controls.Add(this.tabControl);
            this.panelDetailsSum.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panelDetailsSum.Location = new System.Drawing.Point(0, 517);
            this.panelDetailsSum.Margin = new System.Windows.Forms.Padding(4);
            this.panelDetailsSum.Name = "panelDetailsSum";
            this.panelDetailsSum.Size = new System.Drawing.Size(1045, 123);
            this.panelDetailsSum.TabIndex = 36;
            // 
            // tabControl
            // 
            this.tabControl.Alignment = System.Windows.Forms.TabAlignment.Bottom;
            this.tabControl.Controls.Add(this.tabPageDetails);
            this.tabControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabControl.Location = new System.Drawing.Point(0, 0);
            this.tabControl.Margin = new System.Windows.Forms.Padding(4);
            this.tabControl.Name = "tabControl";
            this.tabControl.SelectedIndex = 0;
            this.tabControl.Size = new System.Drawing.Size(1045, 123);
            this.tabControl.TabIndex = 0;
            // 
            // tabPageDetails
            // 
            this.tabPageDetails.Controls.Add(this.listViewDetails);
            this.tabPageDetails.Location = new System.Drawing.Point(4, 4);
            this.tabPageDetails.Margin = new System.Windows.Forms.Padding(0);
            this.tabPageDetails.Name = "tabPageDetails";
            this.tabPageDetails.Size = new System.Drawing.Size(1037, 94);
            this.tabPageDetails.TabIndex = 0;
            this.tabPageDetails.Text = "Szczegóły";
            this.tabPageDetails.UseVisualStyleBackColor = true;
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
            this.listViewDetails.Size = new System.Drawing.Size(1037, 94);
            this.listViewDetails.TabIndex = 33;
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
            // splitterBottom
            // 
            this.splitterBottom.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.splitterBottom.Location = new System.Drawing.Point(0, 511);
            this.splitterBottom.Margin = new System.Windows.Forms.Padding(4);
            this.splitterBottom.Name = "splitterBottom";
            this.splitterBottom.Size = new System.Drawing.Size(1045, 6);
            this.splitterBottom.TabIndex = 37;
            this.splitterBottom.TabStop = false;
            // 
            // treeView
            // 
            this.treeView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.treeView.Location = new System.Drawing.Point(0, 26);
            this.treeView.Margin = new System.Windows.Forms.Padding(4);
            this.treeView.Name = "treeView";
            this.treeView.Size = new System.Drawing.Size(1045, 485);
            this.treeView.TabIndex = 38;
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
            this.statusStrip.ItemClicked += new System.Windows.Forms.ToolStripItemClickedEventHandler(this.DataBaseRenameClick);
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
            // timer
            // 
            this.timer.Interval = 500;
            this.timer.Tick += new System.EventHandler(this.TimerTick);
            // 
            // FormTree
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1045, 690);
            this.Controls.Add(this.treeView);
            this.Controls.Add(this.splitterBottom);
            this.Controls.Add(this.panelDetailsSum);
            this.Controls.Add(this.panelChoose);
            this.Controls.Add(this.statusStrip);
            this.Controls.Add(this.toolStrip);
            this.Controls.Add(this.panelTopLine);
            this.Controls.Add(this.menuStrip);
            this.MainMenuStrip = this.menuStrip;
            this.Margin = new System.Windows.Forms.Padding(4);
            this.Name = "FormTree";
            this.Text = "FormTree";
            this.Shown += new System.EventHandler(this.FormTreeShown);
            this.Resize += new System.EventHandler(this.FormResize);
            this.toolStrip.ResumeLayout(false);
            this.toolStrip.PerformLayout();
            this.menuStrip.ResumeLayout(false);
            this.menuStrip.PerformLayout();
            this.panelChoose.ResumeLayout(false);
            this.panelDetailsSum.ResumeLayout(false);
            this.tabControl.ResumeLayout(false);
            this.tabPageDetails.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

		}
	}
}
