using RennoTra.Models;
using RennoTra.UI.MethodExecutionConfigForm;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace RennoTra.UI.Controls.Tree {
	/// <summary>
	/// Draws one row of a tree whose rows are all sibling controls of a common parent, with nesting
	/// held only in Children, ParentNode and Level. A node is hidden by setting its height to zero,
	/// and RefreshItem recomputes this from its ancestors' Expanded flags before recursing into its
	/// children. Selection and arrow-key navigation compare the Top positions of the siblings, so
	/// they need Parent to be set, and RefreshItem needs Value to be set first.
	/// </summary>
	public class TreeNode: UserControl {
		private const string S_EXPAND = "►";
		private const string S_COLLAPSE = "▼";

		private readonly int _defaultHeight;
		private readonly Color _defaultBgColor;

		private TreeItem _value;
		private bool _selected;
		private bool _filtered;
		private bool _removed;

		private IContainer components;
		private NoDblclickLabel label1;
		private ToolTip toolTip1;
		private NoDblclickLabel labExpander;

		/// <summary>
		/// Message 0x87 is answered with 1 and never reaches the base handler.
		/// </summary>
		protected override void WndProc(ref Message m) {
			if(m.Msg == 0x87) {
				m.Result = (IntPtr)1;
				return;
			}
			base.WndProc(ref m);
		}

		public List<TreeNode> Children { get; } = new List<TreeNode>();

		public TreeNode() {
			InitializeComponent();
			// Read after InitializeComponent so that deselecting and showing again restore the
			// designer values.
			_defaultBgColor = BackColor;
			_defaultHeight = Height;

			Resize += (s,e) => { ResizeControls(); };
			Click += (s, e) => { SelectDeselect(); };
			KeyDown += NavigationByKeys;
			GotFocus += (s, e) => { BorderStyle = BorderStyle.FixedSingle; };
			LostFocus += (s, e) => { BorderStyle = BorderStyle.None; };

			labExpander.Click += (s, e) => ExpandCollapse();
			label1.Click += (s, e) => {
				Focus();
				SelectDeselect();
			};
			label1.DoubleClick += (s, e) => OnDoubleClick(e);
		}

		public override string ToString() => Value?.Code ?? base.ToString();
		public int Level { get; set; }
		public bool Exists => !Filtered && !Removed;
		public bool Expanded { get; set; }
		public TreeNode ParentNode { get; set; }
		public bool FirstSelected { get; set; }

		public bool Shown {
			get => Height != 0;
			// Hiding keeps the row among the parent's controls but gives it zero height, so
			// Top-based navigation skips it through the Shown checks.
			set => Height = value ? _defaultHeight : 0;
		}

		public bool Filtered {
			get => _filtered;
			set {
				_filtered = value;
				RefreshItem();
			}
		}

		public bool Removed {
			get => _removed;
			set {
				_removed = value;
				RefreshItem();
			}
		}

		public bool Selected {
			get => _selected;
			set {
				BackColor = value ? SystemColors.MenuHighlight : _defaultBgColor;
				_selected = value;
				// Selecting or deselecting a node does the same to every descendant, recursively.
				Children.ForEach(v => v.Selected = value);
			}
		}

		public TreeItem Value {
			get => _value;
			set {
				_value = value;
				label1.Text = _value.ToString();
				// Distinct drops repeated lines, for example when Name equals Code.
				string tt = new[] { _value.Code, _value.Name, _value.Description }.Distinct().Join("\r\n");
				toolTip1.SetToolTip(label1, tt);
			}
		}

		public void RefreshItem() {
			labExpander.Visible = Children.Count > 0;
			labExpander.Text = Expanded ? S_COLLAPSE : S_EXPAND;
			label1.Text = _value.ToString();
			label1.ForeColor = Removed ? Color.LightGray : Color.Black;
			label1.Font = new Font(label1.Font, Filtered ? FontStyle.Italic : FontStyle.Regular);

			// A grandchild whose parent is expanded but whose grandparent is collapsed still stays
			// hidden.
			Shown = AreParentsExpanded(this) && !Filtered && !Removed;

			Children.ForEach(v => v.RefreshItem());

			bool AreParentsExpanded(TreeNode item) => item.ParentNode == null || (item.ParentNode.Expanded && AreParentsExpanded(item.ParentNode));

			ResizeControls();
		}

		public Label Label => label1;

		/// <summary>
		/// With no modifier key, every other row is deselected and this row becomes the anchor for
		/// later Shift-clicks. With Shift, the shown rows between the anchor and this row are
		/// selected; with Ctrl alone, the other rows are left as they are.
		/// </summary>
		public void SelectDeselect() {
			Parent.SuspendLayout();
			var ctrl = KeyStateChecker.IsCtrlPressed();
			var shift = KeyStateChecker.IsShiftPressed();
			var items = AllItems.Where(v => v != this).ToList();
			if (shift == false && ctrl == false) {
				items.ForEach(v => v.FirstSelected = false);
				items.Where(v => v.Selected).ToList().ForEach(v => v.Selected = false);
				FirstSelected = true;
			} else {
				if (shift) {
					var firstSelected = items.FirstOrDefault(v => v.FirstSelected && v != this);
					if (firstSelected != null) {
						(firstSelected.Top < Top ? items.Where(v => v.Top >= firstSelected.Top && v.Top < Top) : items.Where(v => v.Top > Top && v.Top <= firstSelected.Top))
							.Where(v => v.Shown).ToList().ForEach(v => v.Selected = true);
					}
				}
			}

			// Shift or no modifier always selects; Ctrl alone toggles, so a selected row becomes
			// unselected.
			Selected = shift || !ctrl || !Selected;
			Parent.ResumeLayout();
		}

		public void Expand() => ExpandCollapse(true);
		public void Collapse() => ExpandCollapse(false);

		private IEnumerable<TreeNode> AllItems => Parent.Controls.OfType<TreeNode>();
		void NavigationByKeys(object s, KeyEventArgs e) {
			Parent.SuspendLayout();
			if (e.KeyCode == Keys.Left) {
				if (Children.Count > 0 && Expanded)
					ExpandCollapse();
				else
					ParentNode?.Focus();
			}
			if (e.KeyCode == Keys.Right) {
				if (Children.Count > 0) {
					if (!Expanded)
						ExpandCollapse();
					else
						Children.First().Focus();
				}
			}
			if (e.KeyCode == Keys.Up) {
				// When no shown row lies above, focus wraps to the last sibling.
				var prev = AllItems.Where(v => v.Top < Top && v.Shown).OrderByDescending(v => v.Top).FirstOrDefault() ?? AllItems.Last();
				prev.Focus();
				if (e.Shift) {
					Selected = true;
					prev.Selected = true;
				}
			}
			if (e.KeyCode == Keys.Down) {
				var next = AllItems.Where(v => v.Top > Top && v.Shown).OrderBy(v => v.Top).FirstOrDefault() ?? AllItems.First();
				next.Focus();
				if (e.Shift) {
					Selected = true;
					next.Selected = true;
				}
			}
			if (e.KeyCode == Keys.Space || e.KeyCode == Keys.Return) {
				AllItems.Where(v => v.Selected).ToList().ForEach(v => v.Selected = false);
				Selected = true;
			}
			Parent.ResumeLayout();
		}
		public void ExpandCollapse(bool? expand = null, bool externalLayout = false) {
			if(Children.Count == 0)
				return;
			Parent.SuspendLayout();
			// A null expand toggles the current state. Refreshing the children recomputes
			// visibility for the whole subtree beneath them.
			Expanded = expand ?? !Expanded;
			labExpander.Text = Expanded ? S_COLLAPSE : S_EXPAND;
			Children.ForEach(v => v.RefreshItem());
			Parent.ResumeLayout();
		}

		private void ResizeControls() {
			// Indentation grows with depth: with a 22-pixel expander, Level 2 puts the expander at
			// 44 and the label at 66.
			labExpander.Left = labExpander.Width * Level;
			label1.Left = labExpander.Left + labExpander.Width;
		}

		protected override void Dispose(bool disposing) {
			if (disposing && components != null) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent() {
			components = new System.ComponentModel.Container();
			label1 = new NoDblclickLabel();
			toolTip1 = new ToolTip(components);
			labExpander = new NoDblclickLabel();
			SuspendLayout();
			label1.AutoSize = true;
			label1.Location = new Point(19, 0);
			label1.Name = "label1";
			label1.Size = new Size(44, 16);
			label1.TabIndex = 1;
			label1.Text = "label1";
			labExpander.AutoSize = true;
			labExpander.BackColor = SystemColors.Window;
			labExpander.Cursor = Cursors.Hand;
			labExpander.Font = new Font("Courier New", 10F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(204)));
			labExpander.Location = new Point(0, 0);
			labExpander.Margin = new Padding(0);
			labExpander.Name = "labExpander";
			labExpander.Size = new Size(22, 22);
			labExpander.TabIndex = 2;
			labExpander.Text = "▼";
			AutoScaleDimensions = new SizeF(8F, 16F);
			AutoScaleMode = AutoScaleMode.Font;
			BackColor = SystemColors.Window;
			Controls.Add(labExpander);
			Controls.Add(label1);
			Margin = new Padding(0);
			Name = "TreeNode";
			Size = new Size(150, 18);
			ResumeLayout(false);
			PerformLayout();
		}
	}	
}
