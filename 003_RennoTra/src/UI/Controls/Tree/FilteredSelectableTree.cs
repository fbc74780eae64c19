/*
 * The panel keeps one of two code sources: ticks chosen by hand, or codes parsed from a worksheet
 * range. Entering or changing the range box switches the source to the range and ticks the
 * matching tree items, found through a Code/Name cache, and asks first only when hand ticks would
 * be lost. Data must be set before the range box is used, since that lookup uses the cache built
 * in the Data setter, and before Settings, whose setter matches saved ids against the current
 * Data. The filter box applies its text to the tree when its timer fires.
 */
using RennoTra.Caches;
using RennoTra.Forms;
using RennoTra.Models;
using NetOffice.ExcelApi;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace RennoTra.UI.Controls.Tree
{
    /// <summary>
    /// Panel combining a cell-range picker, a delayed text filter, expand/collapse buttons and a
    /// tick-box tree. Codes come either from ticks (UI) or from the range (Range), and Settings
    /// saves and restores whichever is active.
    /// </summary>
    public class FilteredSelectableTree : UserControl, IWorksheet
    {
        /// <summary>
        /// Designer row heights, read once in the constructor and used to restore hidden rows.
        /// </summary>
        private readonly float _defaultAddressHeight;
        private readonly float _defaultButtonsHeight;
        /// <summary>
        /// Only Range is ever assigned in this class, so any other value comes from the field's
        /// initial value.
        /// </summary>
        private InputSource _codesSource;
        /// <summary>
        /// Ids from the last Settings value, kept as strings so they can be compared with both Code
        /// and Name.
        /// </summary>
        private HashSet<string> _selected;
        /// <summary>
        /// Rebuilt by the Data setter for each non-null value and read by OnChangeAddress.
        /// </summary>
        private VeryLightCache<TreeItem> _treeCache;
        /// <summary>
        /// The Settings getter updates this same instance in place and returns it.
        /// </summary>
        private ValueAddress<TypedId[]> _settings;
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel2;
        private RefEditControl.RefEditDotNet refEditDotNet1;
        private SelectableTree selectableTree1;
        private TimerTextBox ttbFilter;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.Button btnExpandAll;
        private System.Windows.Forms.Button btnCollapseAll;
        private System.Windows.Forms.ToolTip toolTip1;
        /// <summary>
        /// Relays double-clicks from the inner tree to outside subscribers.
        /// </summary>
        public event SelectableTree.NodeDoubleClick OnNodeDoubleClick;
        public FilteredSelectableTree()
        {
            InitializeComponent();

            // Keep the designer heights (25 and 30) before any row is hidden, so hiding can set 0
            // and showing can restore them.
            _defaultAddressHeight = tableLayoutPanel2.RowStyles[0].Height;
            _defaultButtonsHeight = tableLayoutPanel2.RowStyles[2].Height;

            // Both handlers run OnChangeAddress, so simply focusing the range box can bring up the
            // replace prompt.
            refEditDotNet1.GotFocus += (s, a) => OnChangeAddress();
            refEditDotNet1.AddressChanged += (s, a) => OnChangeAddress();
            ttbFilter.FilterEmptyText = "Фильтр";
            // A set value filters the tree and an unset one clears the filter, so erasing the text
            // shows all nodes again.
            ttbFilter.OnTimer += () =>
            {
                if (ttbFilter.IsValueSet)
                    selectableTree1.SetFilter(ttbFilter.Text);
                else
                    selectableTree1.ClearFilter();
            };
            selectableTree1.OnNodeDoubleClick += node => OnNodeDoubleClick?.Invoke(node);
            // Each button starts from every visible node and walks down through all its
            // descendants.
            btnExpandAll.Click += (s, a) => selectableTree1.VisibleNodes.ForEach(node => ExpandCollapse(node, true));
            btnCollapseAll.Click += (s, a) => selectableTree1.VisibleNodes.ForEach(node => ExpandCollapse(node, false));
        }
        private void ExpandCollapse(TreeNode node, bool expand)
        {
            // Leaves are skipped. Recursion depth equals tree depth.
            if (node is null || !node.Children.Any())
                return;
            node.ExpandCollapse(expand, false);
            node.Children.ForEach(v => ExpandCollapse(v, expand));
        }

        /// <summary>
        /// Visibility is read from the row height, not from the buttons' Visible flags, so the
        /// setter must keep the two in step.
        /// </summary>
        private bool ButtonsVisible
        {
            get => tableLayoutPanel2.RowStyles[2].Height > 0;
            set
            {
                btnCollapseAll.Visible = value;
                btnExpandAll.Visible = value;
                tableLayoutPanel2.RowStyles[2].Height = value ? _defaultButtonsHeight : 0;
            }
        }
        /// <summary>
        /// Hidden means the row height is exactly 0. Any other height counts as shown.
        /// </summary>
        public bool AddressHidden
        {
            get => tableLayoutPanel2.RowStyles[0].Height == 0;
            set
            {
                tableLayoutPanel2.RowStyles[0].Height = value ? 0 : _defaultAddressHeight;
                refEditDotNet1.Visible = !value;
            }
        }
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public IEnumerable<TreeItem> Data
        {
            get => selectableTree1.Data;
            set
            {
                selectableTree1.Data = value;
                // Buttons appear only when some top-level item has children. Null or flat data
                // hides them.
                ButtonsVisible = value != null && value.Any(v => v.Children.Any());
                // Null data keeps the previous cache.
                if (value != null)
                    _treeCache = new(value, new[] { "Code", "Name" });
            }
        }
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Worksheet Worksheet { get => refEditDotNet1.Worksheet; set => refEditDotNet1.Worksheet = value; }
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Models.ValueAddress<TypedId[]> Settings
        {
            // Returns null until a non-null value has been assigned. Otherwise the stored object
            // is overwritten, so a caller holding it sees the new address and codes. For example,
            // ticks on items with codes A and B give a value built from the set {A, B}.
            get
            {
                if (_settings is null)
                    return null;
                _settings.Address = refEditDotNet1.Address;
                // Range codes are re-read whenever the source is Range. Otherwise the saved value
                // is rebuilt from the current ticks.
                _settings.Value = _codesSource == InputSource.Range
                    ? GetCodesFromRange()
                    : selectableTree1.SelectedItems.Select(v => v.Code).ToHashSetInvariant().ToTypedIds();
                return _settings;
            }
            // Assigning null forgets the stored settings but leaves the current ticks and
            // _selected untouched.
            set
            {
                _settings = value;
                if (_settings is null)
                    return;
                // Saved ids match tree items by either Code or Name, so one set serves both kinds
                // of key.
                _selected = _settings.Value?.GetIds().ToHashSetInvariant() ?? new HashSet<string>();
                if (_settings.Address.Is())
                {
                    refEditDotNet1.Address = _settings.Address;
                    // Any non-empty saved address marks the range as the code source. A later
                    // address change then replaces codes without asking.
                    _codesSource = InputSource.Range;
                }
                // An item is ticked when either its Code or its Name is among the saved ids.
                IEnumerable<TreeItem> items = selectableTree1.Data.Where(v => _selected.Contains(v.Code) || _selected.Contains(v.Name));
                SetSelected(items);
                // Expansion runs after ticking so that the newly ticked nodes are shown.
                selectableTree1.ExpandSelected();
            }
        }
        /// <summary>
        /// These members pass straight through to the inner tree.
        /// </summary>
        public TreeNode LastFocusedNode => selectableTree1.LastFocused;
        public IEnumerable<TreeNode> VisibleNodes => selectableTree1.VisibleNodes;
        public IEnumerable<TreeItem> SelectedItems => selectableTree1.SelectedItems;
        public IEnumerable<TreeItem> ExistingItems => selectableTree1.ExistingItems;
        public void RemoveItems(IEnumerable<TreeItem> items) => selectableTree1.RemoveItems(items);
        public void RestoreItems(IEnumerable<TreeItem> items) => selectableTree1.RestoreItems(items);
        public void RestoreExcept(IEnumerable<TreeItem> items) => selectableTree1.RestoreExcept(items);
        public void SetSelected(IEnumerable<TreeItem> items) => selectableTree1.SetSelected(items);

        public void DeselectItems() => selectableTree1.DeselectItems();
        public void RefreshNodes() => selectableTree1.RefreshNodes();
        public void InsertItems(IEnumerable<TreeItem> items, TreeItem afterItem) => selectableTree1.InsertItems(items, afterItem);
        public void SelectedUp() => selectableTree1.SelectedUp();
        public void SelectedDown() => selectableTree1.SelectedDown();

        /// <summary>
        /// The tree filter is cleared at once rather than waiting for the filter box's timer.
        /// </summary>
        public void ClearFilter()
        {
            ttbFilter.Text = string.Empty;
            selectableTree1.ClearFilter();
        }
        /// <summary>
        /// Replaces the ticks with the items named in the range. Clearing the address on refusal
        /// lets a later address change ask again.
        /// </summary>
        private void OnChangeAddress()
        {
            // Ask only when replacing real hand-picked ticks. With no ticks, or with the range
            // already the source, the switch is silent.
            if (_codesSource == InputSource.UI && selectableTree1.SelectedNodes.Any() &&
                MessageBox.AskYesNo("Вы собираетесь заменить коды, введенные вручную, на коды из диапазона, имеющиеся коды будут удалены. Продолжить?", "Смена источника кодов") == DialogResult.No)
            {
                // On refusal the address is cleared, so the hand-picked ticks stay the source.
                refEditDotNet1.ClearAddress();
                // Focus is requested from a worker task so it happens after this handler returns,
                // not while the range box is still taking focus.
                Task.Run(() => ttbFilter.InvokeExt(v => v.Focus()));
                return;
            }
            // The source is set before the codes are read, so a later Settings read takes codes
            // from the range.
            _codesSource = InputSource.Range;
            TypedId[] ids = GetCodesFromRange();
            // Lookup uses the cache built over Code and Name, so range cells may hold either.
            ICollection<TreeItem> items = _treeCache.FindItems(ids).Item1.Values;
            SetSelected(items);
        }
        /// <summary>
        /// Unparsable range content gives an empty array, never null.
        /// </summary>
        private TypedId[] GetCodesFromRange() => global::Common.BaseParamsParser.TryParse(refEditDotNet1.SelectionValueFiltered, out TypedId[] v)
            ? v
            : Array.Empty<TypedId>();

        /// <summary>
        /// Frees the designer container, which owns the tooltip.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Rows of the outer table: 0 is the address (25), 1 the filter (30), 2 the buttons (30), 3
        /// the tree (the rest). ButtonsVisible and AddressHidden refer to rows 0 and 2 by index, so
        /// reordering the rows would break them.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.btnExpandAll = new System.Windows.Forms.Button();
            this.btnCollapseAll = new System.Windows.Forms.Button();
            this.ttbFilter = new TimerTextBox();
            this.refEditDotNet1 = new RefEditControl.RefEditDotNet();
            this.selectableTree1 = new SelectableTree();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.tableLayoutPanel2.SuspendLayout();
            this.tableLayoutPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // tableLayoutPanel2
            // 
            this.tableLayoutPanel2.ColumnCount = 1;
            this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel2.Controls.Add(this.ttbFilter, 0, 1);
            this.tableLayoutPanel2.Controls.Add(this.refEditDotNet1, 0, 0);
            this.tableLayoutPanel2.Controls.Add(this.selectableTree1, 0, 3);
            this.tableLayoutPanel2.Controls.Add(this.tableLayoutPanel1, 0, 2);
            this.tableLayoutPanel2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel2.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel2.Margin = new System.Windows.Forms.Padding(0);
            this.tableLayoutPanel2.Name = "tableLayoutPanel2";
            this.tableLayoutPanel2.RowCount = 4;
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 25F));
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel2.Size = new System.Drawing.Size(793, 575);
            this.tableLayoutPanel2.TabIndex = 2;
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.ColumnCount = 3;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.Controls.Add(this.btnExpandAll, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.btnCollapseAll, 1, 0);
            this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 55);
            this.tableLayoutPanel1.Margin = new System.Windows.Forms.Padding(0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 1;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.Size = new System.Drawing.Size(793, 30);
            this.tableLayoutPanel1.TabIndex = 15;
            // 
            // btnExpandAll
            // 
            this.btnExpandAll.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.btnExpandAll.Font = new System.Drawing.Font("Arial Narrow", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            this.btnExpandAll.Location = new System.Drawing.Point(0, 0);
            this.btnExpandAll.Margin = new System.Windows.Forms.Padding(0);
            this.btnExpandAll.Name = "btnExpandAll";
            this.btnExpandAll.Size = new System.Drawing.Size(53, 24);
            this.btnExpandAll.TabIndex = 3;
            this.btnExpandAll.Text = " ▼";
            this.toolTip1.SetToolTip(this.btnExpandAll, "Развернуть все");
            this.btnExpandAll.UseVisualStyleBackColor = true;
            // 
            // btnCollapseAll
            // 
            this.btnCollapseAll.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.btnCollapseAll.Font = new System.Drawing.Font("Arial Narrow", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            this.btnCollapseAll.Location = new System.Drawing.Point(53, 0);
            this.btnCollapseAll.Margin = new System.Windows.Forms.Padding(0);
            this.btnCollapseAll.Name = "btnCollapseAll";
            this.btnCollapseAll.Size = new System.Drawing.Size(53, 24);
            this.btnCollapseAll.TabIndex = 2;
            this.btnCollapseAll.Text = " ►";
            this.toolTip1.SetToolTip(this.btnCollapseAll, "Свернуть все");
            this.btnCollapseAll.UseVisualStyleBackColor = true;
            // 
            // ttbFilter
            // 
            this.ttbFilter.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.ttbFilter.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.ttbFilter.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ttbFilter.FilterEmptyText = null;
            this.ttbFilter.Location = new System.Drawing.Point(1, 29);
            this.ttbFilter.Margin = new System.Windows.Forms.Padding(1, 4, 0, 1);
            this.ttbFilter.Name = "ttbFilter";
            this.ttbFilter.Size = new System.Drawing.Size(792, 25);
            this.ttbFilter.TabIndex = 14;
            // 
            // refEditDotNet1
            // 
            this.refEditDotNet1.AutoSize = true;
            this.refEditDotNet1.BackColor = System.Drawing.SystemColors.Control;
            this.refEditDotNet1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.refEditDotNet1.Location = new System.Drawing.Point(3, 0);
            this.refEditDotNet1.Margin = new System.Windows.Forms.Padding(3, 0, 2, 0);
            this.refEditDotNet1.Name = "refEditDotNet1";
            this.refEditDotNet1.Size = new System.Drawing.Size(788, 25);
            this.refEditDotNet1.TabIndex = 5;
            // 
            // selectableTree1
            // 
            this.selectableTree1.Data = null;
            this.selectableTree1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.selectableTree1.Location = new System.Drawing.Point(3, 88);
            this.selectableTree1.Name = "selectableTree1";
            this.selectableTree1.Size = new System.Drawing.Size(787, 484);
            this.selectableTree1.TabIndex = 7;
            // 
            // FilteredSelectableTree
            // 
            this.Controls.Add(this.tableLayoutPanel2);
            this.Name = "FilteredSelectableTree";
            this.Size = new System.Drawing.Size(793, 575);
            this.tableLayoutPanel2.ResumeLayout(false);
            this.tableLayoutPanel2.PerformLayout();
            this.tableLayoutPanel1.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }

    /// <summary>
    /// Label that raises DoubleClick straight from the raw double-click message instead of passing
    /// it to the standard label handling.
    /// </summary>
    internal class NoDblclickLabel : System.Windows.Forms.Label
    {
        /// <summary>
        /// Win32 left-button double-click message.
        /// </summary>
        private const int WM_LBUTTONDBLCLK = 0x0203;

        /// <summary>
        /// Single clicks and all other messages reach the base label unchanged. Only
        /// WM_LBUTTONDBLCLK is intercepted.
        /// </summary>
        protected override void WndProc(ref System.Windows.Forms.Message m)
        {
            // The message is handled here and not passed to the base label. Only the DoubleClick
            // event fires.
            if (m.Msg == WM_LBUTTONDBLCLK)
                OnDoubleClick(new EventArgs());
            else
                base.WndProc(ref m);
        }
    }
}
