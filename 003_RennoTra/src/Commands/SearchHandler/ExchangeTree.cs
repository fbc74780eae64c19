/*
 * Builds a worksheet table of trading venues from the info API and indents each venue by its depth
 * in the parent–child hierarchy. GetUpdateOptionsAsync fetches the flat list, rebuilds the tree
 * from id_parent links starting at parent 0, and maps each record to its depth. It then builds the
 * common table options and attaches a Formatting callback. That callback uses the depth map and
 * the user's selected columns to set the indent level row by row when the table is styled.
 */
using Common;
using DataHubAdapter;
using RennoTra.Common;
using RennoTra.Forms;
using RennoTra.Log;
using RennoTra.Models;
using RennoTra.Providers;
using NetOffice.ExcelApi;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;

namespace RennoTra.Commands.SearchHandler
{
    /// <summary>
    /// Торговые площадки
    /// </summary>
    [Description("Торговые площадки")]
    class ExchangeTree : BaseNonmodalCommand<IGenericFieldsFormNonModal, ExchangeTreeSettings, ExchangeTreeFieldsCmd>
    {
        /// <summary>
        /// Technical columns that keep no indent; every other selected column of a nested row is
        /// indented.
        /// </summary>
        static string[] _nonIndent = {"ID", "ID_PARENT", "SORT_ORDER"};

        private readonly IInfoApi _infoApi;
        private readonly IUniversalFieldsProvider _fieldsProvider;
        private readonly IAddInLogger _logger;

        public ExchangeTree(IInfoApi infoApi, IUniversalFieldsProvider fieldsProvider, IAddInLogger logger)
        {
            _infoApi = infoApi;
            _fieldsProvider = fieldsProvider;
            _logger = logger;
        }

        protected override void SetForm(IGenericFieldsFormNonModal form, ExchangeTreeSettings settings, Worksheet worksheet) => 
            form.SetColumns<ExchangeTreeFieldsEx>();

        public override async Task<ListObjectUpdateOptions> GetUpdateOptionsAsync(ExchangeTreeSettings settings)
        {
            var response = await _infoApi.ExchangeTreeAsync();
            // On an unsuccessful response the command returns null instead of options.
            if (response.Unsuccessful(_logger))
                return null;
            var data = response.Value;

            List<(int level, Efir.DataHub.Models.Models.Info.ExchangeTreeFields leaf)> tree;
            // Depth-first walk: each row with the given parent, in sort_order, is followed by its
            // subtree. A row enters as level 0 and its parent's call rewrites that to the parent's
            // level + 1. For example, root R with child C and grandchild G gives
            // [(0,R),(1,C),(2,G)]. Rows whose parent chain does not reach 0 are left out.
            List<(int level, Efir.DataHub.Models.Models.Info.ExchangeTreeFields leaf)> CreateTree(int parentId, int level) =>
                data.Where(row => row.id_parent == parentId)
                    .OrderBy(row => row.sort_order)
                    .SelectMany(row =>
                    {
                        var z = CreateTree(row.id, level + 1).ToList();
                        if (z.Any())
                            z = z.Select(leaf => leaf.level == 0 ? (level + 1, leaf.leaf) : leaf).ToList();
                        return new (int level, Efir.DataHub.Models.Models.Info.ExchangeTreeFields leaf)[] {(0, row)}.Concat(z);
                    }).ToList();
            
            // Top-level venues have id_parent 0 and depth 0.
            tree = CreateTree(0, 0);
            
            // Index is shifted by one because Excel column indexes start at 1. For selected fields
            // ["ID","NAME"], only NAME, at column 2, is indented.
            var indentCols = settings.SelectedFields
                .Select((field, index) => new { field, index = index + 1 })
                .Where(f => !_nonIndent.ContainsInvariant(f.field));

            var fields = _fieldsProvider.GetFields<ExchangeTreeField>().GetSelectedTuple(settings.SelectedFields, settings.HeaderType);

            var options = fields.GetCommonOptions<Efir.DataHub.Models.Models.Info.ExchangeTreeFields>(data, settings);
            // Records left out of the tree have no entry, so their rows get no indent.
            var levels = tree.ToDictionary(t => t.leaf, t => t.level);
            var dataRows = data.ToList();
            // The table rows follow the flat data order, so each row's depth is looked up from
            // the tree by its data record. SuppressException keeps a styling failure from aborting the
            // update.
            options.Formatting = range => SystemExtensions.SuppressException(() => range.Rows.ForEach((row, index) =>
                {
                    // Rows past the data count, rows missing from the tree, and depth 0 roots are
                    // skipped. A depth of 2 becomes indent level 2.
                    if (index < dataRows.Count && levels.TryGetValue(dataRows[index], out var depth) && depth > 0)
                        indentCols.ForEach(col =>
                            row.Columns[col.index].ApplyStyle(new RangeStyle
                            {
                                IndentLevel = depth
                            }));
                }));
            return options;
        }
    }
}
