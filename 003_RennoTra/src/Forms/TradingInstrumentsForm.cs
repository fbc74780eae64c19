using RennoTra.Caches;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using RennoTra.Models;
using RennoTra.Providers;
using Efir.DataHub.Models.Models.Info;
using RennoTra.UI;

namespace RennoTra.Forms
{
    /// <summary>
    /// The trading instruments form.
    /// </summary>
    public partial class TradingInstrumentsForm : BaseNonmodalForm, ITradingInstrumentsForm
    {
        private readonly ITradingInstrumentsProvider _provider;
        private readonly IUniversalFieldsProvider _fieldsProvider;

        /// <summary>
        /// Gets or sets the exchanges dictionary.
        /// </summary>
        public Action ExchangesDictionary { get; set; }

        /// <summary>
        /// Gets or sets the exchange types dictionary.
        /// </summary>
        public Action TypesDictionary { get; set; }

        private IEnumerable<TypeTreeFieldsEx> _typeTree;
        private IEnumerable<ExchangeTreeFieldsEx> _exchangeTree;

        /// <summary>
        /// Gets or sets the action what's going to happen when click "Ok" button.
        /// </summary>
        public Action<TradingInstrumentsSettings, object> OnSuccess { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="TradingInstrumentsForm"/> class.
        /// </summary>
        /// <param name="requirements">The <see cref="IEfirContainer"/>.</param>
        /// <param name="provider">The <see cref="ITradingInstrumentsProvider"/>.</param>
        /// <param name="fieldsProvider">The <see cref="IUniversalFieldsProvider"/>.</param>
        public TradingInstrumentsForm(IEfirContainer requirements, ITradingInstrumentsProvider provider, IUniversalFieldsProvider fieldsProvider)
            : base(requirements)
        {
            InitializeComponent();
            _provider = provider;
            _fieldsProvider = fieldsProvider;
            columnsControl1.FieldsProvider = fieldsProvider;
            columnsControl1.DisplayMember = HeaderTypes.CodeHeader;
            llExchanges.LinkClicked += (s, e) => ExchangesDictionary?.Invoke();
            llTypes.LinkClicked += (s, e) => TypesDictionary?.Invoke();
            okCancelHelp1.OnOk += () => TryValidate(GetSettings, CheckSettings, OnSuccess);
        }

        /// <inheritdoc/>
        public void InitForm(TradingInstrumentsSettings settings, object worksheet)
        {
            // Task.Run keeps the awaits off the UI synchronization context, so blocking on Result
            // here does not deadlock; the form stays blocked until both trees arrive.
            _typeTree = Task.Run(async () => await _provider.GetTypeTreeAsync()).Result;
            _exchangeTree = Task.Run(async () => await _provider.GetExchangeTreeAsync()).Result;

            // If either tree failed to load, the caller gets OnSuccess with nulls, and the form is
            // disposed without being shown.
            if (_typeTree == null || _exchangeTree == null)
            {
                OnSuccess?.Invoke(null, null);
                Dispose();
                return;
            }

            CommonFunc.SetWorksheet(new IWorksheet[] { ftTypes, ftExchanges, columnsControl1 }, worksheet);
            var typeTreeCache = SimpleCacheFactory.CreateTypeTreeCache(_typeTree);
            var exchangeTreeCache = SimpleCacheFactory.CreateExchangeTreeCache(_exchangeTree);
            ftTypes.LoadTree(_typeTree, typeTreeCache);
            ftTypes.Settings = settings.ExchangeTypes;
            ftExchanges.LoadTree(_exchangeTree, exchangeTreeCache);
            ftExchanges.Settings = settings.Exchanges;
            // The setting is nullable; null counts as unchecked.
            includeArchiveCheckBox.Checked = settings.IncludeArchiveInstruments == true;
            columnsControl1.SetFields(_fieldsProvider.GetCastedFields<InstrumentsColumns>());
            columnsControl1.Settings = settings;
            ShowForm(worksheet);
        }

        /// <inheritdoc/>
        public bool CheckSettings(TradingInstrumentsSettings settings)
        {
            if (!SettingsValidator.TryValidateSelectedFields(settings, out string warning))
            {
                ShowWarning(warning);
                return false;
            }

            return true;
        }

        /// <inheritdoc/>
        public TradingInstrumentsSettings GetSettings()
        {
            // This relies on the control still holding the TradingInstrumentsSettings given in
            // InitForm; any other type makes the cast yield null.
            var settings = columnsControl1.Settings as TradingInstrumentsSettings;
            settings.IncludeArchiveInstruments = includeArchiveCheckBox.Checked;
            settings.Exchanges = ftExchanges.Settings;
            settings.ExchangeTypes = ftTypes.Settings;

            settings.Filter = PrepareServerFilterClause(settings.Exchanges.Codes, ftTypes.GetCheckedNodes());
            return settings;
        }

        private System.Windows.Forms.TreeNode GetFirstLevelNode(System.Windows.Forms.TreeNode treeNode)
        {
            while (true)
            {
                if (treeNode.Level == 1)
                {
                    break;
                }

                treeNode = treeNode.Parent;
            }

            return treeNode;
        }

        /// <summary>
        /// Builds the filter from these parts joined by AND: exchanges, types, visibility. Example:
        /// "EXCH in (...) AND (types) AND VISIBLE = 'Видимый'". An empty string means no filter.
        /// </summary>
        private string PrepareServerFilterClause(IEnumerable<TypedId> tradeSites, IEnumerable<System.Windows.Forms.TreeNode> typeNodes)
        {
            var result = string.Empty;

            if (tradeSites.HasAny())
            {
                // Exchange codes are mapped through the cache to tree ids before the IN filter is
                // built.
                result = SimpleCacheFactory.CreateExchangeTreeCache(_exchangeTree)
                    .FindItems(tradeSites).Item1.Values.Cast<ExchangeTreeFieldsEx>().Select(v => v.id).CreateInFilter("EXCH");
            }

            if (typeNodes.HasAny())
            {
                var typesSQL = PrepareTypesSQLClause(typeNodes);
                if (!string.IsNullOrEmpty(typesSQL))
                {
                    result = AddSqlClauseToFilter(result, typesSQL);
                }
            }

            // With the archive unchecked, only visible instruments are requested.
            if (!includeArchiveCheckBox.Checked)
            {
                var archiveSql = "VISIBLE = 'Видимый'";
                result = AddSqlClauseToFilter(result, archiveSql);
            }

            return result;
        }

        private static string AddSqlClauseToFilter(string result, string additionalSQL)
        {
            // An empty filter takes the clause alone, so it never starts with AND.
            if (!string.IsNullOrEmpty(result))
            {
                return result = result + " AND " + additionalSQL;
            }

            return additionalSQL;
        }

        /// <summary>
        /// A method which prepares where option which used for server filter by types.
        /// </summary>
        /// <param name="typesLeafNodes">A list of nodes.</param>
        /// <returns>A SQL part for server filter.</returns>
        private string PrepareTypesSQLClause(IEnumerable<System.Windows.Forms.TreeNode> typesLeafNodes)
        {
            var result = string.Empty;

            //находим отмеченный родительский для каждого нода. если такого нет- берем сам нод
            var selectedNodesAgregatedByParents = typesLeafNodes.Select(item => item.GetSelfOrParentCheckedNode()).Distinct().ToList();
            // Only the root checked means every type is wanted, so no type clause is added.
            if (selectedNodesAgregatedByParents.Count == 1 && selectedNodesAgregatedByParents.First().Level == 0)
            {
                return result;
            }

            //группируем по первым лвл(вложенность короче)
            var groupedByLev1ListStr = new List<string>();
            // Precondition: every node is at level 1 or deeper. A root node would reach a null
            // Parent in GetFirstLevelNode.
            var distinctByLev1 = selectedNodesAgregatedByParents.GroupBy(node => GetFirstLevelNode(node)).ToList();
            foreach (var dl in distinctByLev1)
            {
                var withChildrenWithIssMaskStr = new List<string>();
                var innerTypes = dl.Select(node => node).ToList();

                //если отмечен весь лев1, то родительского не будет и мы попадем сюда и отберем детей, с масками iss
                var listOfIssSelectedItems = new List<System.Windows.Forms.TreeNode>();
                foreach (var innerItem in innerTypes)
                {
                    //по одному начинаем проверять, что нам вернули.
                    //если вернуло детей со значениями маски искл.- они идут в другую группу т.к. их невозможно объединить в одну строку
                    var foundChildNodes = new List<System.Windows.Forms.TreeNode>() { innerItem }.SearchSelfAndAllChildNodes(
                        treeNode => HasIssMask(treeNode),
                        treeNode => !HasIssMask(treeNode));
                    listOfIssSelectedItems.AddRange(foundChildNodes);
                }

                //проверяем какие элементы пришли. если отмеченный элемент родительский и детей с маской не найдено, то он не прилетит
                var selectedIssGetter = listOfIssSelectedItems.GroupBy(node => node.Parent).ToList();
                foreach (var slis in selectedIssGetter)
                {
                    var codes = slis.Select(node => node).ToList().Select(child => GetIssMask(child)).ToList();
                    // The mask's '_' becomes the regex '.', and quotes are doubled for the SQL
                    // literal. For example, mask "AB_C" gives "(REGEXP_LIKE(CFI_IFX, 'AB.C') or
                    // CFI_IFX is null)". Rows with no CFI_IFX match every term.
                    codes = codes.Select(code => $"(REGEXP_LIKE(CFI_IFX, '{code.Replace('_', '.').Replace("'", "''")}') or CFI_IFX is null)").ToList();
                    var groupConcateIssParents = string.Join(" OR ", codes);
                    // A single term stays unwrapped. Several terms are parenthesized so later
                    // AND/OR joins keep their precedence.
                    if (codes.Count > 1)
                    {
                        groupConcateIssParents = $"({groupConcateIssParents})";
                    }

                    withChildrenWithIssMaskStr.Add(groupConcateIssParents);
                }

                // The joiner depends on whether the first child of the level-1 node has a mask: OR
                // if it has one, AND if not.
                var groupedByLev1 = $"{string.Join(string.IsNullOrEmpty(GetIssMask(dl.Key.FirstNode)) ? " AND " : " OR ", withChildrenWithIssMaskStr)}";
                if (withChildrenWithIssMaskStr.Count > 1)
                {
                    groupedByLev1 = $"({groupedByLev1})";
                }

                groupedByLev1ListStr.Add(groupedByLev1);
            }

            result = string.Join(" OR ", groupedByLev1ListStr);

            // Several level-1 groups are wrapped so that the AND appended later applies to the
            // whole OR list.
            if (groupedByLev1ListStr.Count > 1)
            {
                result = $"({result})";
            }

            return result;
        }

        private string GetIssMask(System.Windows.Forms.TreeNode treeNode)
        {
            // The lookup is a linear scan matching the node Name against each item's id. It
            // returns null when nothing matches.
            return _typeTree.FirstOrDefault(v => v.GetId().EqualsInvariant(treeNode.Name))?.iss_mask;
        }

        private bool HasIssMask(System.Windows.Forms.TreeNode treeNode)
        {
            return !GetIssMask(treeNode).IsNone();
        }
    }
}
