/*
 * Builds a spreadsheet table of exchange history rows for a chosen engine, market, boards, date
 * range, codes and session. Default settings supply a one-month date window. GetUpdateOptionsAsync
 * fetches the rows first, then resolves the column definitions valid for the same engine and
 * market. It packs rows, column codes, captions, number formats and tooltips into one options
 * object.
 */
using System;
using System.IO.Compression;
using System.Linq;
using System.Threading.Tasks;
using Common;
using DataHubAdapter;
using RennoTra.Commands.TradingResultsHandler;
using RennoTra.Forms;
using RennoTra.Log;
using RennoTra.Models;
using RennoTra.Models.UI;
using RennoTra.Providers;
using RennoTra.SystemEx;
using Efir.DataHub.Models.Models.Moex;
using RennoTra.Caches;
using NetOffice.ExcelApi;

namespace RennoTra.Commands.ExchangeResultsHandler
{
    class MoexHistory : BaseNonmodalCommand<IMoexHistorySettingsForm, MoexHistorySettings, MoexFieldsDictionary>
    {
        private readonly IMoexOfficialResultProvider _moexOfficialProvider;
        private readonly IUniversalFieldsProvider _fieldsProvider;
        private readonly IEfirMapper _mapper;

        public MoexHistory(IMoexOfficialResultProvider moexOfficialProvider, IUniversalFieldsProvider fieldsProvider, IEfirMapper mapper)
        {
            _moexOfficialProvider = moexOfficialProvider;
            _fieldsProvider = fieldsProvider;
            _mapper = mapper;
        }

        /// <summary>
        /// Defaults cover the month ending today: From is today minus one calendar month, which
        /// AddMonths clamps (31 March gives the last day of February). Both dates carry an
        /// unspecified DateTimeKind.
        /// </summary>
        protected override MoexHistorySettings GetDefaultSettings(Worksheet worksheet)
        {
            return new MoexHistorySettings()
            {
                DateFromValueAddress = new ValueAddress<DateTime?>()
                {
                    Value = DateTime.Today.ToUnspecified().AddMonths(-1)
                },
                DateToValueAddress = new ValueAddress<DateTime?>()
                {
                    Value = DateTime.Today.ToUnspecified()
                }
            };
        }

        public override async Task<ListObjectUpdateOptions> GetUpdateOptionsAsync(MoexHistorySettings settings)
        {
            var fields = await _moexOfficialProvider.GetMoexHistoryAsync(settings.EngineValueAddress.Value,
                settings.MarketValueAddress.Value, settings.BoardsValueAddress.Value, settings.DateFromValueAddress.Value,
                settings.DateToValueAddress.Value,
                settings.Codes, settings.Session);

            // Definitions are narrowed to the chosen engine and market and keyed by code, so a
            // code saved for another market fails the lookup below.
            var availableFields = _fieldsProvider.GetCastedFields<MoexHistoryColumn>();
            var fieldDefinitions = availableFields
                .GetEngineMarketFields(settings.EngineValueAddress.Value, settings.MarketValueAddress.Value)
                .ToDictionaryInvariant(f => f.Code);
            // A null selection falls back to the definitions flagged IsDefault, while an empty one
            // yields no columns. Codes with no definition map to null and are dropped, and the
            // rest keep the selection order.
            var userSelectedFields = (settings.SelectedFields ?? fieldDefinitions.Values.Where(v => v.IsDefault).Select(v => v.Code))
                .Select(sf => fieldDefinitions.TryGetValue(sf, out var f) ? f : null)
                .NoNulls().ToArray();
            var headerType = (settings.HeaderType == HeaderTypes.Titles) ? CaptionShowMode.OnlyTitle : CaptionShowMode.OnlyCode;

            // Captions follow headerType, mapped from Titles to OnlyTitle and from anything else
            // to OnlyCode, while tooltips take the settings' HeaderType directly.
            var indexDuplicates = userSelectedFields.Select(v => v.GetTitle(headerType)).IndexDuplicates();
            // Tooltips and formats are projected from the same array as Fields, so position i in
            // each refers to the same column.
            var tooltips = userSelectedFields.Select(v => v.GetToolTip(settings.HeaderType));
            var formats = userSelectedFields.Select(v => v.NumberFormat);

            // Only WithTooltips equal to true puts tooltips into header notes; false or null skips
            // them.
            return new ListObjectUpdateOptions<HistoryBaseFields>(fields)
            {
                Fields = userSelectedFields.Select(f => f.Code),
                Captions = indexDuplicates,
                Formats = formats,
                Tooltips = tooltips,
                TooltipsUsage = (settings.WithTooltips == true) ? DataUsage.AddToHeaderNote : DataUsage.Skip,
                HeaderType = settings.HeaderType
            };
        }
    }
}
