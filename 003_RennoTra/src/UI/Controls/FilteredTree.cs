/*
 * A user control that shows ITreeRecord records as a check-box tree with a text filter, and keeps
 * a set of selected record ids in step either with manual checks or with codes read from a
 * worksheet range picked in the RefEdit box. LoadTree stores the records and lookup cache and
 * builds the tree, and the filter box rebuilds it from filtered records on each OnTimer event. The
 * Settings setter loads the selection into the tree, and the getter writes the address and codes
 * back into the same settings object. _checkSource and two in-progress flags route check events: a
 * mouse check may ask to drop the range link, and a new address may ask to discard manual checks.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using Common;
using RennoTra.Caches;
using RennoTra.Forms;
using RennoTra.Models;
using RefEditControl;
using RikTheVeggie;

namespace RennoTra.UI.Controls
{
    public partial class FilteredTree: UserControl, IWorksheet, ISettingsControl<IObjectsAddressSettings>, IValueControl
    {
        /// <summary>
        /// Names of nodes to leave collapsed; ResetTree refills it and the expand and collapse
        /// handlers keep it current.
        /// </summary>
        HashSet<string> _collapsed = new HashSet<string>();
        IEnumerable<ITreeRecord> _records;
        /// <summary>
        /// Ids (node Tag values) of checked records; while null, nothing is checked on rebuild.
        /// </summary>
        HashSet<string> _selected;
        VeryLightCache<ITreeRecord> _treeCache;
        IObjectsAddressSettings _settings;
        /// <summary>
        /// Which action caused the current check changes; only Mouse makes OnTreeCheck ask the user
        /// anything.
        /// </summary>
        CheckSource _checkSource;
        bool _replaceFromUIInProgress;
        bool _replaceFromAddressInProgress;
        /// <summary>
        /// Set once the RefEdit box has been left or settings carried an address, so a manual check
        /// asks before dropping the range link.
        /// </summary>
        bool _refLostFocus;

        public FilteredTree()
        {
            InitializeComponent();

            tsTreeView.AfterCollapse += (s, a) => _collapsed.Add(a.Node.Name);
            tsTreeView.AfterExpand += (s, a) => _collapsed.Remove(a.Node.Name);

            // MouseDown fires before BeforeCheck, which is how a user click is told apart from
            // checks set by code.
            tsTreeView.MouseDown += (s, a) => _checkSource = CheckSource.Mouse;
            tsTreeView.BeforeCheck += (s, a) => a.Cancel = !OnTreeCheck();
            tsTreeView.CheckChanged += node => SelectCheckedNodes();

            refEditDotNet1.GotFocus += (s, a) => OnChangeAddress();
            refEditDotNet1.AddressChanged += (s, a) => OnChangeAddress();
            refEditDotNet1.Leave += (s, a) => _refLostFocus = true;
            // Filtering rebuilds the whole tree; nodes are re-checked from _selected, so the
            // selection survives.
            txtFilter.OnTimer += () => ResetTree(GetFilteredRecords());
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public InputSource CodesSource { get; set; }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public NetOffice.ExcelApi.Worksheet Worksheet
        {
            get => refEditDotNet1.Worksheet;
            set => refEditDotNet1.Worksheet = value;
        }

        public VeryLightCache<ITreeRecord> TreeCache => _treeCache;

        public void LoadTree(IEnumerable<ITreeRecord> records, VeryLightCache<ITreeRecord> treeCache)
        {
            // A list snapshot lets filtering enumerate the records many times; null stays null.
            _records = records?.ToList();
            _treeCache = treeCache;
            ResetTree(_records);
        }

        #region IValueControl 

        public object GetValue() => Settings;

        public void SetValue(object value) => Settings = value as IObjectsAddressSettings;

        #endregion 

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public IObjectsAddressSettings Settings
        {
            get
            {
                if (_settings == null) 
                    return null;

                // The getter mutates the stored settings object rather than returning a copy.
                _settings.CodesAddress = refEditDotNet1.Address;
                // Range codes win only when an address is set and the source is Range; otherwise
                // the ids checked in the tree are used.
                _settings.Codes = _settings.CodesAddress.Is() && CodesSource == InputSource.Range ? GetCodesFromRange() : _selected.ToTypedIds();

                return _settings;
            }

            set
            {
                _settings = value;
                if (_settings == null) return;
                _selected = _settings.Codes?.GetIds().ToHashSetInvariant();

                if (_settings.CodesAddress.Is())
                {
                    refEditDotNet1.Address = _settings.CodesAddress;
                    CodesSource = InputSource.Range;
                }
                CheckSelectedNodes();
                GetCheckedNodes().ToList().ExpandParentNodesOfCheckedNodes();

                // A loaded address counts as already left, so the first manual check asks before
                // breaking the link.
                if (_settings.CodesAddress.Is())
                    _refLostFocus = true;
            }
        }

        /// <summary>
        /// Depth-first walk of the whole tree; nodes whose Name IsNone, such as the root "Все"
        /// added by text alone, are skipped.
        /// </summary>
        public IEnumerable<TreeNode> GetCheckedNodes()
        {
            var result = new List<TreeNode>();

            tsTreeView.Nodes.Cast<TreeNode>().ForEach(v => GetNodes(v));
            return result;

            void GetNodes(TreeNode node)
            {
                if (node.Checked && !node.Name.IsNone())
                    result.Add(node);
                node.Nodes.Cast<TreeNode>().ForEach(v => GetNodes(v));
            }
        }

        void OnChangeAddress()
        {
            if (_replaceFromAddressInProgress || refEditDotNet1.Address.HasNothing())
                return;
            _replaceFromAddressInProgress = true;
            try
            {
                // Marking RefEdit first lets the programmatic checks below pass OnTreeCheck
                // without a prompt.
                _checkSource = CheckSource.RefEdit;
                if (CodesSource == InputSource.UI && GetCheckedNodes().Any()  &&
                    MessageBox.AskYesNo("Вы собираетесь заменить коды, введенные вручную, на коды из диапазона, имеющиеся коды будут удалены. Продолжить?", "Смена источника кодов") == DialogResult.No)
                {
                    // On refusal the address is cleared; its AddressChanged call returns at once
                    // because the address is then empty.
                    refEditDotNet1.ClearAddress();
                    txtFilter.Focus();
                    return;
                }

                CodesSource = InputSource.Range;
                var codes = GetCodesFromRange();

                // Codes are resolved through the cache, and the Item1 values' ids become the
                // selection; no codes yields an empty set.
                _selected = codes.HasAny() ? _treeCache.FindItems(codes).Item1.Values.Select(v => v.GetId()).ToHashSetInvariant() : new HashSet<string>();
                tsTreeView.Nodes[0].Checked = false;
                CheckSelectedNodes();
                // Rebuilding _selected from the tree keeps only ids that actually have nodes.
                SelectCheckedNodes();
            }
            finally
            {
                _replaceFromAddressInProgress = false;
            }
        }

        /// <summary>
        /// A range that does not parse as TypedId[] yields an empty array, so it selects nothing.
        /// </summary>
        TypedId[] GetCodesFromRange() => refEditDotNet1.SelectionValueFiltered.TryParse<TypedId[]>(out var result) ? result : Array.Empty<TypedId>();

        bool OnTreeCheck()
        {
            // Checks set by code, and nested calls, are always allowed.
            if (_replaceFromUIInProgress || _checkSource != CheckSource.Mouse)
                return true;
            _replaceFromUIInProgress = true;
            try
            {
                if (_refLostFocus && CodesSource == InputSource.Range &&
                    MessageBox.AskYesNo("Вы собираетесь вручную добавить ветки к выбранным из диапазона, связь с диапазоном будет разорвана. Продолжить?", "Смена источника кодов") == DialogResult.No)
                {
                    return false;
                }
                // On consent, or when no prompt was needed, the range link is dropped and the
                // source becomes UI.
                refEditDotNet1.ClearAddress();
                _refLostFocus = false;
                CodesSource = InputSource.UI;
                return true;
            }
            finally
            {
                _replaceFromUIInProgress = false;
            }
        }

        void SelectCheckedNodes() => _selected = GetCheckedNodes().Select(v => v.Tag?.ToString()).NoNulls().ToHashSetInvariant();

        /// <summary>
        /// Only sets Checked to true, never clears it, and recurses into every level.
        /// </summary>
        void CheckSelectedNodes(TreeNodeCollection nodes = null)
        {
            if (_selected == null)
                return;
            foreach (TreeNode node in nodes ?? tsTreeView.Nodes)
            {
                var tag = node.Tag?.ToString();
                if (tag.Is() && !node.Checked && _selected.Contains(tag))
                    node.Checked = true;
                CheckSelectedNodes(node.Nodes);
            }
        }

        IEnumerable<ITreeRecord> GetFilteredRecords()
        {
            if (txtFilter.Text.IsNone())
                return _records;

            // Matches are kept first, then each match's missing ancestors are appended so the tree
            // can reach it. Example: filter "Бол" matches C "Болт" under B "Крепёж" under A
            // "Металл"; Set adds B and A, giving C, B, A.
            var contains = _records.Where(r => r.GetName().ContainsInvariant(txtFilter.Text)).ToList();
            contains.Where(v => v.GetParentId() != null).ToList().ForEach(v => Set(v));
            // Distinct ids are mapped back to their first record, so an ancestor shared by several
            // matches appears once.
            return contains.Select(v => v.GetId()).Distinct().Select(id => _records.FirstOrDefault(v => v.GetId().EqualsInvariant(id))).ToList();

            void Set(ITreeRecord parent)
            {
                if (parent == null)
                    return;
                if (!parent.GetName().ContainsInvariant(txtFilter.Text))
                    contains.Add(parent);
                if (parent.GetParentId() != null)
                    Set(_records.FirstOrDefault(v => v.GetId().EqualsInvariant(parent.GetParentId())));
            }
        }

        void ResetTree(IEnumerable<ITreeRecord> records)
        {
            // Update makes the check events raised during the rebuild skip any prompt.
            _checkSource = CheckSource.Update;
            tsTreeView.BeginUpdate();
            tsTreeView.Nodes.Clear();
            var root = tsTreeView.Nodes.Add("Все");
            // Only records with no parent id start branches, so a record whose parent is absent
            // from the list is not shown.
            records.Where(v => v.GetParentId().IsNone()).ToList().ForEach(v => CreateTreeItem(Add(root, v), v.GetId()));
            // The collapsed set is replaced with names of nodes below the root, so earlier expand
            // state is discarded and ExpandToLimits leaves them collapsed.
            _collapsed = CommonFunc.SelectAllNodes(tsTreeView.Nodes).Where(v => v.Level > 0).Select(v => v.Name).ToHashSetInvariant();
            ExpandToLimits(root);
            tsTreeView.EndUpdate();

            void CreateTreeItem(TreeNode tvItem, string parentId)
            {
                tvItem.Checked = _selected?.Contains(tvItem.Name) ?? false;
                records.Where(v => v.GetParentId().EqualsInvariant(parentId)).ToList().ForEach(v => CreateTreeItem(Add(tvItem, v), v.GetId()));
            }

            void ExpandToLimits(TreeNode tvItem)
            {
                if (!_collapsed.Contains(tvItem.Name))
                    tvItem.Expand();
                tvItem.Nodes.Cast<TreeNode>().ForEach(v => ExpandToLimits(v));
            }
        }

        internal static TreeNode Add(TreeNode parent, ITreeRecord record)
        {
            var newItem = parent.Nodes.Add(record.GetId(), record.GetName());
            // The node key and Tag are both the record id: the key feeds _collapsed and check
            // restore, the Tag feeds _selected.
            newItem.Tag = record.GetId();
            if (record.GetForeColor().HasValue)
                newItem.ForeColor = record.GetForeColor().Value;
            return newItem;
        }

        enum CheckSource { Mouse, RefEdit, Update }
    }
}
