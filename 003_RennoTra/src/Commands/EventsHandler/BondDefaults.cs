/*
 * Loads bond default records for the instruments selected on the worksheet over a date range and
 * turns them into table update options. GetDefaultSettings reads the selection from the worksheet
 * and sets the start date one year back, so it needs a non-null sheet. GetUpdateOptionsAsync can
 * order the records by pay date, keeps the chosen fields, and adds an Excel sort on the
 * default-date column built by CreateSortDefinition.
 */
using RennoTra.Forms;
using RennoTra.Models;
using RennoTra.Providers;
using Efir.DataHub.Models.Models.Bond;
using NetOffice.ExcelApi;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace RennoTra.Commands.EventsHandler
{
    class BondDefaults : BaseNonmodalCommand<IDefaultsSettingsForm, DefaultsSettings, BondDefaultsFieldsCmd>
    {
        private readonly IResourceFieldsProvider _resourceFieldsProvider;
        private readonly IBondComProvider _bondComProvider;

        public BondDefaults(
            IResourceFieldsProvider resourceFieldsProvider,
            IBondComProvider bondComProvider
            )
        {
            _resourceFieldsProvider = resourceFieldsProvider;
            _bondComProvider = bondComProvider;
        }

        protected override DefaultsSettings GetDefaultSettings(Worksheet worksheet)
        {
            return new DefaultsSettings
            {
                DateFromValueAddress = new ValueAddress<DateTime?> { Value = DateTime.Today.ToUnspecified().AddYears(-1) },
                Codes = worksheet.GetSelectedInstruments()
            };
        }

        public override async Task<ListObjectUpdateOptions> GetUpdateOptionsAsync(DefaultsSettings settings)
        {
            var records = await _bondComProvider.GetDefaultsAsync(settings.Codes, settings.DateFromValueAddress.Value, settings.DateToValueAddress.Value);

            // Sort is a nullable bool. Only true reorders the records; null and false keep the
            // provider's order.
            if (settings.Sort == true)
            {
                records = records.OrderBy(v => v.pay_date)
                    .ToList();
            }

            var fields = _resourceFieldsProvider.GetFields<DefaultsField>();

            // Null entries are removed so that the header, width and tooltip projections below do
            // not receive them.
            var selected = fields
                .GetSelected(settings.SelectedFields)
                .NoNulls()
                ;

            // The sort column is looked up among all fields, not only the selected ones, and is
            // identified by its header text for the current header type. First throws if no field
            // has the code "DefaultDate".
            var defaultDate = fields.First(fd => fd.Code == "DefaultDate").GetHeader(settings.HeaderType);

            var captions = selected.Select(f => f.GetHeader(settings.HeaderType));

            var updateOptions = new ListObjectUpdateOptions<DefaultsTableFieldsEx>(records)
            {
                FirstCellAddress = settings.FirstCellAddress,
                Fields = selected.Select(f => f.DbColumn),
                FieldsWidth = selected.GetWidths(),
                Captions = captions,
                Sort = CreateSortDefinition(defaultDate),
                AutoFitColumns = true,
                Tooltips = selected.Select(f => f.GetToolTip(settings.HeaderType)),
                TooltipsUsage = settings.WithTooltips == true ? global::Common.DataUsage.AllRows : global::Common.DataUsage.OneRow,
                HeaderType = settings.HeaderType
            };

            return updateOptions;
        }

        /// <summary>
        /// A null column name returns null, which leaves Sort unset. Any other name gives a
        /// single-field sort on that column with CustomOrder 0.
        /// </summary>
        internal static SortDefinition CreateSortDefinition(string columnName)
        {
            if (columnName == null)
            {
                return null;
            }

            var sortDefinition = new SortDefinition();

            sortDefinition.SortFields = new[] {
                new SortFieldDefinition
                {
                    ColumnName = columnName,
                    CustomOrder = 0
                }
            };

            return sortDefinition;
        }
    }
}
