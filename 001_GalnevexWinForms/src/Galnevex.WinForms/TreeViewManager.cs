/*
 * Provides DPI-aware scaling for fonts and images, and a manager that turns a flat list of tree
 * elements into a WinForms TreeView with multi-selection. Schemas keeps process-wide static state:
 * the DPI captured by SetDPI, a user ratio, a resource set loaded lazily from the entry assembly,
 * and a cache of resized images. TreeViewManager builds nodes recursively and paints the selection
 * itself from its own selectedNodes list. A clicked flag ensures that only user actions change the
 * tree's selection and save it to user settings by element Id. The tree's OnOpen callback rebuilds
 * the view and keeps the current Id.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

using Galnevex.Library.Data;

namespace Galnevex.WinForms
{
	public class Schemas
	{
		/// <summary>
		/// Stays 0 until SetDPI runs, and while it is 0, Scale and InverseScale return the size
		/// unchanged.
		/// </summary>
		private static float dpi;
		private static float ratio = 1.0f;
		private static System.Resources.ResourceSet resources;
		/// <summary>
		/// Entries are never removed, and one cached Image is returned to every caller asking for
		/// the same key, e.g. "a.png_20x20".
		/// </summary>
		private static Dictionary<string, Image> resizedImageCache = new Dictionary<string, Image>();

		public static string GetPath(string imageFileName)
		{
			return "images1/" + imageFileName;
		}

		/// <summary>
		/// The lookup drops the extension, so "folder.png" and "folder.bmp" both resolve to the
		/// resource "folder". The resource set is built on the first call from the first manifest
		/// resource of the entry assembly, and later calls reuse it.
		/// </summary>
		public static Image Image(string imageFileName)
		{
			if (resources == null)
			{
				string[] resourceNames = System.Reflection.Assembly.GetEntryAssembly().GetManifestResourceNames();
				resources = new System.Resources.ResourceSet(System.Reflection.Assembly.GetEntryAssembly().GetManifestResourceStream(resourceNames[0]));
			}

			return resources.GetObject(Path.GetFileNameWithoutExtension(imageFileName)) as Image;
		}

		/// <summary>
		/// With scale true, the size includes both DPI and ratio; with false, only DPI applies. At
		/// dpi 144 and ratio 1.25, width 16 becomes 30 (16*144*1.25/96), or 24 without the ratio.
		/// </summary>
		public static Image Image(string imageFileName, int width, int height, bool scale = true)
		{
			int scaledWidth, scaledHeight;
			
			if (scale)
			{
				scaledWidth = Schemas.Scale(width);
				scaledHeight = Schemas.Scale(height);
			}
			else
			{
				scaledWidth = (int)(width * Schemas.dpi / 96f);
				scaledHeight = (int)(height * Schemas.dpi / 96f);
			}

			string key = imageFileName + "_" + scaledWidth.ToString() + "x" + scaledHeight.ToString();
			Image image;

			if (!resizedImageCache.TryGetValue(key, out image))
			{
				image = ResizeImage(Image(imageFileName), scaledWidth, scaledHeight);
				resizedImageCache[key] = image;
			}

			return image;
		}

		/// <summary>
		/// At a ratio of exactly 1 the size passes through unchanged; otherwise the scaled size is
		/// rounded to whole points, e.g. 9 * 1.25 = 11.25 becomes 11.
		/// </summary>
		public static Font GetFont(float size = 8.25f)
		{
			if (Ratio == 1.0f) return new Font("Arial", TextScale(size), FontStyle.Regular, GraphicsUnit.Point, (byte)238);
			return new Font("Arial", (float)Math.Round(TextScale(size)), FontStyle.Regular, GraphicsUnit.Point, (byte)238);
		}

		/// <summary>
		/// Truncates toward zero: 10 at dpi 120 and ratio 1 gives 12.5, which becomes 12.
		/// </summary>
		public static int Scale(double size) { if (Schemas.dpi == 0 || Schemas.ratio == 0) return (int)size; return (int)(size * Schemas.dpi * Schemas.ratio / 96.0); }
		/// <summary>
		/// Because of truncation, a round trip can lose a pixel: 10 scales to 12, and 96*12/120 =
		/// 9.6 comes back as 9.
		/// </summary>
		public static int InverseScale(double size) { if (Schemas.dpi == 0 || Schemas.ratio == 0) return (int)size; return (int)(96.0 * size / Schemas.ratio / Schemas.dpi); }

		/// <summary>
		/// Only the ratio applies; DPI is left out because font point sizes are already
		/// DPI-independent.
		/// </summary>
		public static float TextScale(float size) { if (ratio == 0) return size; return size * ratio; }

		public static void FontScale(Control control) { control.Font = new Font(control.Font.FontFamily, Schemas.TextScale(control.Font.Size), control.Font.Style); }

		/// <summary>
		/// Multiplies each control's current size, so calling this twice on the same controls
		/// applies the ratio twice.
		/// </summary>
		public static void ResizeFonts(Control control)
		{
			control.Font = new Font(control.Font.FontFamily, Schemas.TextScale(control.Font.Size), control.Font.Style);
			foreach (Control child in control.Controls) ResizeFonts(child);
		}

		/// <summary>
		/// Copies the source's resolution so the result keeps the same DPI metadata. The TileFlipXY
		/// wrap mode stops bicubic sampling at the edges from blending in transparent pixels from
		/// outside the source.
		/// </summary>
		private static Bitmap ResizeImage(Image image, int width, int height)
		{
			Rectangle destRect = new Rectangle(0, 0, width, height);
			Bitmap destImage = new Bitmap(width, height);

			destImage.SetResolution(image.HorizontalResolution, image.VerticalResolution);

			using (Graphics graphics = Graphics.FromImage(destImage))
			{
				graphics.CompositingMode = System.Drawing.Drawing2D.CompositingMode.SourceCopy;
				graphics.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighQuality;
				graphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
				graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
				graphics.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.HighQuality;

				using (System.Drawing.Imaging.ImageAttributes wrapMode = new System.Drawing.Imaging.ImageAttributes())
				{
					wrapMode.SetWrapMode(System.Drawing.Drawing2D.WrapMode.TileFlipXY);
					graphics.DrawImage(image, destRect, 0, 0, image.Width, image.Height, GraphicsUnit.Pixel, wrapMode);
				}
			}

			return destImage;
		}

		public static float DPI { get { return Schemas.dpi; } }
		public static float Ratio { get => Schemas.ratio; set => Schemas.ratio = value; }

		/// <summary>
		/// Must run before Scale gives DPI-aware results, and only the horizontal DPI is used.
		/// </summary>
		public static void SetDPI(Control control)
		{
			Graphics graphics = control.CreateGraphics();

			Schemas.dpi = graphics.DpiX;
			graphics.Dispose();
		}
	}

	public class TreeViewManager : ViewManager
	{
		private Tree tree;
		private TreeView treeView;
		/// <summary>
		/// Set by Click and by keyboard selection in BeforeSelect, then used once and reset by
		/// AfterSelect, AfterExpand or AfterCollapse. Setting SelectedNode from code fires
		/// AfterSelect with this flag false, so such selections skip HandleNodeSelection and are
		/// not saved.
		/// </summary>
		private bool clicked;
		private FormWindow parent;
		/// <summary>
		/// The multi-selection that DrawNode highlights and that is saved to settings; it is
		/// separate from TreeView.SelectedNode, which holds only one node.
		/// </summary>
		private List<TreeNode> selectedNodes;
		private TreeNode lastSelectedNode;

		public TreeViewManager(Tree tree, TreeView treeView, bool autoOpen) : base(autoOpen)
		{
			this.View = this.tree = tree;
			this.tree.OnOpen = OnOpen;
			this.treeView = treeView;
			this.clicked = false;
			this.parent = FormController.GetWindowParent(treeView);
			CreateTreeView();
		}

		private void CreateTreeView()
		{
			this.selectedNodes = new List<TreeNode>();
			this.lastSelectedNode = null;

			this.treeView.BorderStyle = BorderStyle.Fixed3D;
			this.treeView.Font = Schemas.GetFont(9);
			// Leaves three pixels above the text, matching the +3 offset DrawNode uses when it
			// draws the label.
			this.treeView.ItemHeight = this.treeView.Font.Height + 6;
			this.treeView.FullRowSelect = true;
			this.treeView.HideSelection = false;
			this.treeView.ShowLines = true;
			this.treeView.ShowPlusMinus = true;
			this.treeView.ShowRootLines = true;
			// Only the label area goes through DrawNode; the control still draws lines, plus/minus
			// glyphs and images.
			this.treeView.DrawMode = TreeViewDrawMode.OwnerDrawText;

			// The single image at index 0 is shown for every node.
			if (tree.ImageFileName != null)
			{
				this.treeView.ImageList = new ImageList();
				this.treeView.ImageList.ImageSize = new Size(Schemas.Scale(16), Schemas.Scale(16));
				Image imageOpen = Schemas.Image(tree.ImageFileName, 16, 16, true);
				this.treeView.ImageList.Images.Add(imageOpen);
				this.treeView.ImageIndex = 0;
			}

			this.treeView.AfterSelect += new TreeViewEventHandler(AfterSelect);
			this.treeView.BeforeSelect += delegate(object sender, TreeViewCancelEventArgs e) { if (e.Action == TreeViewAction.ByKeyboard) this.clicked = true; }; // wybór strzałkami jak kliknięcie (Mono podaje ByKeyboard tylko w BeforeSelect)
			this.treeView.AfterExpand += new TreeViewEventHandler(AfterExpand);
			this.treeView.AfterCollapse += new TreeViewEventHandler(AfterCollapse);
			this.treeView.DrawNode += new DrawTreeNodeEventHandler(DrawNode);
			this.treeView.Click += new EventHandler(Click);
			this.treeView.MouseDown += delegate(object sender, MouseEventArgs e) { this.treeView.Focus(); }; // Mono nie oddaje fokusu osadzonemu oknu po zamknięciu okna modalnego
			// Repainting on focus change is needed because selected rows use the blue gradient
			// only while the tree has focus.
			this.treeView.Leave += new EventHandler(Invalidate);
			this.treeView.Enter += new EventHandler(Invalidate);
			this.treeView.HideSelection = false;
			this.treeView.ContextMenuStrip = ContextMenuStrip;
			this.treeView.Name = tree.TableName;
			this.treeView.Tag = this;
			// Id is assigned after Build so the setter can find the node for the tree's current
			// Id, or fall back to TopNode.
			Build(null);
			Id = tree.Id;
		}

		private void DrawNode(object sender, DrawTreeNodeEventArgs e)
		{
			// A zero-height bounds has nothing to paint, so default drawing is used.
			if (e.Bounds.Height == 0)
			{
				e.DrawDefault = true;
				return;
			}

			Brush brushColor;
			Color color;

			if (!selectedNodes.Contains(e.Node))
			{
				brushColor = new SolidBrush(treeView.BackColor);
				color = treeView.ForeColor;
			}
			else
			{
				if (treeView.Focused && e.Bounds.Width > 0)
				{
					brushColor = new System.Drawing.Drawing2D.LinearGradientBrush(e.Bounds, Color.FromArgb(55, 165, 255), Color.FromArgb(0, 120, 215), 90);
					color = Color.White;
				}
				else
				{
					brushColor = new SolidBrush(Color.FromArgb(230, 230, 230));
					color = treeView.ForeColor;
				}
			}

			e.Graphics.FillRectangle(brushColor, e.Bounds);
			brushColor.Dispose();

			Font treeFont = (e.Node.NodeFont ?? treeView.Font);

			string text = e.Node.Text;

			// "\r\n" is replaced first so a Windows line break becomes one space rather than two.
			// Multi-line or tabbed text then fits on a single row.
			text = text.Replace("\r\n", " ");
			text = text.Replace("\r", " ");
			text = text.Replace("\n", " ");
			text = text.Replace( "\t", " ");

			TextRenderer.DrawText(e.Graphics, text, treeFont, new Point(e.Bounds.Left, e.Bounds.Top + 3), color);
			e.DrawDefault = false;
		}

		private void Invalidate(object sender, EventArgs e)
		{
			treeView.Invalidate();
		}

		private void AfterSelect(object sender, TreeViewEventArgs e)
		{
			// Programmatic selections end here, leaving selectedNodes and tree.Id unchanged.
			if (!this.clicked) return;

			this.HandleNodeSelection(e.Node);

			// Every node in selectedNodes is passed to tree.Select, but tree.Id comes from the
			// focused node only: Id "12" gives 12, while a non-numeric Id such as "abc" gives 0.
			if (treeView.SelectedNode != null && treeView.SelectedNode.Tag is TreeElement treeElement)
			{
				List<TreeElement> selectedTreeElements = new List<TreeElement>();

				foreach (TreeNode node in selectedNodes) selectedTreeElements.Add(node.Tag as TreeElement);

				tree.Select(selectedTreeElements);

				if (long.TryParse(treeElement.Id, out _))
				{
					tree.Id = treeElement.Id.ToLong();
				}
				else
				{
					tree.Id = 0;
				}
			}
			else
			{
				tree.Id = 0;
			}

			this.ButtonsEnabled = tree.Count > 0;

			if (this.clicked)
			{
				SaveSettings();
				this.clicked = false;
			}
		}

	    /// <summary>
	    /// Roots are elements with a null Parent, and children are elements whose Parent.Value
	    /// equals the parent node's element Value. The whole element list is scanned for every
	    /// node, so the work grows with elements times nodes. Expand is called after the recursion
	    /// so the node already has children to show.
	    /// </summary>
	    private void Build(TreeNode parent)
		{
			if (this.tree == null || this.tree.TreeElements == null) return;

			foreach (TreeElement treeElement in this.tree.TreeElements)
			{
				if ((parent == null && treeElement.Parent == null) || (parent != null && treeElement.Parent != null && parent.Tag is TreeElement && treeElement.Parent.Value == (parent.Tag as TreeElement).Value))
				{
					TreeNode node;

					if (parent == null) node = this.treeView.Nodes.Add(treeElement.Text);
					else node = parent.Nodes.Add(treeElement.Text);

					node.Tag = treeElement;

					Build(node);

					if (treeElement.IsExpand) node.Expand();
				}

			}
		}

		/// <summary>
		/// Writes the state back onto the element so the next Build restores it, but saves settings
		/// only for user-triggered expands.
		/// </summary>
		private void AfterExpand(object sender, TreeViewEventArgs e)
		{
			(e.Node.Tag as TreeElement).IsExpand = e.Node.IsExpanded;

			if (this.clicked)
			{
				SaveSettings();
				this.clicked = false;
			}
		}

		private void AfterCollapse(object sender, TreeViewEventArgs e)
		{
			(e.Node.Tag as TreeElement).IsExpand = e.Node.IsExpanded;

			if (this.clicked)
			{
				SaveSettings();
				this.clicked = false;
			}
		}

		/// <summary>
		/// Ctrl toggles one node. Shift replaces the selection with the sibling range between the
		/// anchor and this node: anchor index 5 and clicked index 2 swap to 2..5, giving four
		/// nodes. Shift across different parents falls through to a single selection. The anchor is
		/// updated in every case.
		/// </summary>
		private void HandleNodeSelection(TreeNode node)
		{
			TreeNode previousNode = this.lastSelectedNode;

			if ((Control.ModifierKeys & Keys.Control) == Keys.Control)
			{
				if (selectedNodes.Contains(node))
				{
					selectedNodes.Remove(node);
				}
				else
				{
					selectedNodes.Add(node);
				}
			}
			else if ((Control.ModifierKeys & Keys.Shift) == Keys.Shift && previousNode != null && node.Parent == previousNode.Parent)
			{
				TreeNodeCollection parent = node.Parent != null ? node.Parent.Nodes : treeView.Nodes;
				int index1 = parent.IndexOf(previousNode);
				int index2 = parent.IndexOf(node);

				if (index1 > index2)
				{
					int temp = index1;
					index1 = index2;
					index2 = temp;
				}

				selectedNodes.Clear();

				for (int i = index1; i <= index2; i++)
				{
					selectedNodes.Add(parent[i]);
				}
			}
			else
			{
				selectedNodes.Clear();
				selectedNodes.Add(node);
			}

			this.lastSelectedNode = node;
			this.treeView.Invalidate();
		}

		private void Click(object sender, EventArgs e)
		{
			this.clicked = true;
		}

		/// <summary>
		/// BeginUpdate and EndUpdate hold back repainting while the nodes are rebuilt. LoadSettings
		/// must follow Build because the old TreeNode objects are gone and the saved Ids have to be
		/// matched to the new ones.
		/// </summary>
		public void Refresh()
		{
			treeView.BeginUpdate();

			treeView.Nodes.Clear();

			Build(null);

			LoadSettings();

			treeView.EndUpdate();
		}

		/// <summary>
		/// Searches depth-first in display order and returns the first match, so a duplicate Id
		/// resolves to the earliest node.
		/// </summary>
		private TreeNode FindNodeByTag(TreeNodeCollection nodes, string key)
		{
			if (nodes == null) return null;

			foreach (TreeNode node in nodes)
			{
				if (node.Tag is TreeElement && ((node.Tag as TreeElement).Id == key))
				{
					return node;
				}

				TreeNode found = FindNodeByTag(node.Nodes, key);

				if (found != null)
				{
					return found;
				}
			}

			return null;
		}

		/// <summary>
		/// Reads SelectedItem0 to SelectedItem(count-1), and skips any Id that no longer matches a
		/// node.
		/// </summary>
		public void LoadSettings()
		{
			this.selectedNodes.Clear();

			int selectedCount = Settings.ReadUserInt(this.tree.Name, "SelectedCount", 0);
			List<TreeElement> selectedTreeElements = new List<TreeElement>();

			for (int i = 0; i < selectedCount; i++)
			{
				string key = Settings.ReadUserString(this.tree.Name, $"SelectedItem{i}", "");
				TreeNode node = FindNodeByTag(treeView.Nodes, key);

				if (node != null)
				{
					selectedNodes.Add(node);
					selectedTreeElements.Add(node.Tag as TreeElement);
				}
			}

			this.tree.Select(selectedTreeElements);
            treeView.Invalidate();
		}

		/// <summary>
		/// Entries beyond the current count left over from an earlier, larger save are not removed;
		/// LoadSettings ignores them because it reads only up to SelectedCount.
		/// </summary>
		public void SaveSettings()
		{
			View.SaveSettings();

			for (int i = 0; i < selectedNodes.Count; i++)
			{
				Settings.WriteUserString(this.tree.Name, $"SelectedItem{i}", (selectedNodes[i].Tag as TreeElement).Id);
			}

			Settings.WriteUserInt(this.tree.Name, "SelectedCount", selectedNodes.Count);
		}

		/// <summary>
		/// Also sets SelectedNode, which fires AfterSelect while clicked is false, so the selection
		/// set here is not replaced. Settings are saved directly instead.
		/// </summary>
		public void SelectSingleNode(TreeNode node)
		{
			selectedNodes.Clear();

			if (node != null)
			{
				selectedNodes.Add(node);
				lastSelectedNode = node;
				treeView.SelectedNode = node;
            }
			else
			{
				lastSelectedNode = null;
				treeView.SelectedNode = null;
            }

			tree.Select(new List<TreeElement> { node?.Tag as TreeElement });
			treeView.Invalidate();
			SaveSettings();
		}

		public Tree Tree
		{
			get { return this.tree; }
		}


		/// <summary>
		/// If no node carries the Id, tree.Id and the current selection stay as they are. If
		/// nothing is selected at all, the top visible node is selected.
		/// </summary>
		public long Id
		{
			get
			{
				return this.tree.Id;
			}

			set
			{
				TreeNode node = FindNodeByTag(this.treeView.Nodes, value.ToString());
				if (node != null)
				{
					this.tree.Id = value;
					this.treeView.SelectedNode = node;
				}

				if (this.treeView.SelectedNode == null)
				{
					if (this.treeView.TopNode != null) this.treeView.SelectedNode = this.treeView.TopNode;
				}
			}
		}

		/// <summary>
		/// A returned id of -1 means nothing was inserted. Open runs the OnOpen rebuild, and the
		/// new id is selected afterwards. When the tree has a master table, the editor's master key
		/// field is set to the tree's FilterId.
		/// </summary>
		public override void InsertClick(object sender, EventArgs e)
		{
			if (UserContext.IsInsertPermission == false)
			{
				FormMessageBox.Warning("Zalogowany użytkownik nie posiada uprawnień do dodawania danych.");
				return;
			}

			FormEditor form = FormController.CreateWindow(this.tree.Editor) as FormEditor;

			if (form == null) return;

			if (this.tree.MasterTableName != null) form.Editor[this.tree.MasterTableName.Identity()].Value = this.tree.FilterId;

			long id = form.Insert();

			if (id != -1)
			{
				this.tree.SaveData();
				this.tree.Open();
				this.Id = id;

				if (ViewManagerDataChange != null) ViewManagerDataChange(this);
			}
		}

		/// <summary>
		/// Nothing happens when the tree is empty or the first root node is selected.
		/// </summary>
		public override void UpdateClick(object sender, EventArgs e)
		{
			if (this.treeView.Nodes.Count == 0 || this.treeView.SelectedNode == this.treeView.Nodes[0] || this.tree.IsUpdate == false) return;

			if (UserContext.IsUpdatePermission == false)
			{
				FormMessageBox.Warning("Zalogowany użytkownik nie posiada uprawnień do modyfikacji danych.");
				return;
			}

			FormEditor form = FormController.CreateWindow(this.tree.Editor) as FormEditor;

			if (form == null) return;

			if (form.Update(Id))
			{
				this.tree.SaveData();
				this.tree.Open();

				if (ViewManagerDataChange != null) ViewManagerDataChange(this);
			}
		}

		/// <summary>
		/// Also requires the tree to have focus. The visible neighbours are captured before Delete
		/// so the next node, or else the previous one, can become the new tree.Id.
		/// </summary>
		public override void DeleteClick(object sender, EventArgs e)
		{
			if (this.treeView.Nodes.Count == 0 || this.treeView.SelectedNode == this.treeView.Nodes[0] || this.tree.IsDelete == false) return;

			if (treeView.Focused == false) return;

			if (UserContext.IsDeletePermission == false)
			{
				FormMessageBox.Warning("Zalogowany użytkownik nie posiada uprawnień do usuwania danych.");
				return;
			}

			if (Controller.QuestionYesNo("Czy na pewno usunąć zaznaczony wpis?"))
			{
				TreeNode previousNode = this.treeView.SelectedNode.PrevVisibleNode;
				TreeNode nextNode = this.treeView.SelectedNode.NextVisibleNode;

				this.tree.SaveData();
				this.tree.Delete();
				if (nextNode != null) this.tree.Id = (nextNode.Tag as TreeElement).Id.ToLong();
				else if (previousNode != null) this.tree.Id = (previousNode.Tag as TreeElement).Id.ToLong();

				if (ViewManagerDataChange != null) ViewManagerDataChange(this);
			}
		}

		/// <summary>
		/// Refresh clears all nodes, so the Id is read first and restored after the rebuild.
		/// </summary>
		private void OnOpen()
		{
			long id = Id;
			Refresh();
			Id = id;
		}

		/// <summary>
		/// Estimates 8 pixels per character over top-level nodes only, ignoring child nodes and the
		/// font; "Invoices" gives 64.
		/// </summary>
		public int MaxWidth
		{
			get
			{
				int maxWidth = 0;

				foreach (TreeNode node in this.treeView.Nodes)
				{
					int width = node.Text.Length * 8;
					if (width > maxWidth) maxWidth = width;
				}
				
				return maxWidth;
			}
		}
	}

}
