/*
 * Requests price history for the chosen codes and period from the RU price provider and shapes it
 * into table options. The selected field codes form the server query.
 * AssignHiddenFieldsToServerRequestIfNeeded appends the ID, invalid-code, no-history and
 * calculation-date columns when a non-empty selection leaves them out. Dates missing from the
 * settings fall back to defaults of one month ago and today. Empty records are dropped before
 * formatting.
 */
using RennoTra.Caches;
using RennoTra.Forms;
using RennoTra.LocalStorage;
using RennoTra.Models;
using RennoTra.Providers;
using Efir.DataHub.Models.Models.RUPrice;
using NetOffice.ExcelApi;
using Serilog;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace RennoTra.Commands.ExchangeResultsHandler
{
    class RU_PricePrices : BaseNonmodalCommand<IFinancialInstrumentsPricesForm, RUPriceSettings, PriceCenterHistoryFields>
    {
        private readonly IRuPriceComProvider _ruPriceComProvider;
        private readonly IUniversalFieldsProvider _fieldsProvider;

        public RU_PricePrices(IRuPriceComProvider ruPriceComProvider, IUniversalFieldsProvider fieldsProvider)
        {
            _ruPriceComProvider = ruPriceComProvider;
            _fieldsProvider = fieldsProvider;
        }

        protected override RUPriceSettings GetDefaultSettings(Worksheet worksheet)
        {
            return new RUPriceSettings
            {
                DateFromValueAddress = ((DateTime?)DateTime.Today.ToUnspecified().AddMonths(-1)).GetValueAddress(),
                DateToValueAddress = ((DateTime?)DateTime.Today.ToUnspecified()).GetValueAddress()
            };
        }

        public override async Task<ListObjectUpdateOptions> GetUpdateOptionsAsync(RUPriceSettings settings)
        {
            var fields = _fieldsProvider.GetCastedFields<PriceCenterHistoryField>();

            var selected = fields.GetSelectedTuple(settings.SelectedFields, settings.HeaderType);

            // The default settings are built with a null worksheet only to supply fallback dates.
            // GetDefaultSettings does not touch the worksheet.
            var defaultSettings = GetDefaultSettings(null);

            AssignHiddenFieldsToServerRequestIfNeeded(selected.Codes, out var queryFields, out var hiddenFields);

            // In Month view the end date is DateTo, or today if unset. Any other view also passes
            // the start date as the end date. For example, with no dates set and a non-month view,
            // both ends fall one month before today.
            var records = (await _ruPriceComProvider.GetHistoryAsync(
                settings.Codes,
                settings.DateFromValueAddress?.Value ?? defaultSettings.DateFromValueAddress.Value,
                settings.ViewPeriod == ViewPeriod.Month ? settings.DateToValueAddress?.Value ?? defaultSettings.DateToValueAddress.Value : settings.DateFromValueAddress?.Value ?? defaultSettings.DateFromValueAddress.Value,
                RuPriceHistoryMethodVersion.Default,
                queryFields)).Where(r => !r.IsEmpty);

            return selected.GetCommonOptions(records, settings);
        }

        private const string NOT_VALID_CODE_COLUMN = "NOT_VALID_CODE";
        private const string NO_HISTORY_FOUND_COLUMN = "NO_HISTORY_FOUND";
        private const string INPUT_ID_COLUMN = "ID";
        private const string ORDER_BY_DATE_COLUMN = "CALCDATE";

        private static void AssignHiddenFieldsToServerRequestIfNeeded(IEnumerable<string> requestFields, out List<string> queryFields, out List<string> hiddenFields)
        {
            // The list is copied so that appending the required columns leaves the caller's
            // sequence unchanged. A null input becomes an empty list.
            queryFields = new List<string>(requestFields ?? new List<string>());

            var requiredFields = new List<string> { INPUT_ID_COLUMN, NOT_VALID_CODE_COLUMN, NO_HISTORY_FOUND_COLUMN, ORDER_BY_DATE_COLUMN };

            hiddenFields = new List<string>();

            // When no fields are requested, no required columns are appended and hiddenFields
            // stays empty.
            if (!requestFields.HasAny())
            {
                return;
            }

            // The comparison ignores case. For example, a request of "id" and "Price" makes
            // hiddenFields NOT_VALID_CODE, NO_HISTORY_FOUND and CALCDATE, and the query becomes
            // id, Price, NOT_VALID_CODE, NO_HISTORY_FOUND, CALCDATE.
            hiddenFields = requiredFields.Where(field => !requestFields.Any(requestField => requestField.Equals(field, StringComparison.OrdinalIgnoreCase))).ToList();

            if (hiddenFields.Any())
            {
                queryFields.AddRange(hiddenFields);
            }
        }
    }
}
