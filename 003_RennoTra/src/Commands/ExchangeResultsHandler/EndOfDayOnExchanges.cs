/*
 * Fetches end-of-day closing results for the chosen instrument codes on selected exchanges over a
 * date range, and turns them into Excel list options. The settings form gets the exchange tree as
 * its exchange picker, and the default settings cover the last month up to today.
 * GetUpdateOptionsAsync resolves the selected field descriptors and maps trade-site codes to
 * numeric ids through the exchange tree. It then calls the archive provider with only the model
 * fields of that selection and joins the rows with the same descriptors.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using DocumentationToolbox;
using DocumentationToolbox.Attributes;
using RennoTra.Commands.BaseCommands;
using RennoTra.Commands.SearchHandler;
using RennoTra.Forms;
using RennoTra.Models;
using RennoTra.Providers;
using NetOffice.ExcelApi;

namespace RennoTra.Commands.ExchangeResultsHandler
{
    [CommandRole(CommandRole.NonmodalCommand, CommandRole.ConfigurableCommand)]
    [Documentation(NameText = "Итоги торгов на биржах", 
        CommandNameSynonyms = "EODOE, ИТБ, exchanges_totals",
        AdditionalText = @"<FilesTable.""05. Итоги торгов на биржах.xlsx"">Получает итоговые данные (на закрытие) по активам решения на указанные биржи за заданный период.@@EndOfDayOnExchanges.Form@@",
        RemarkText = "В случае отсутствия в выбранных полях параметра \"дата_время\" таблица результатов выводится без заголовков. @@EndOfDayOnExchanges.Remarks@@",
        ExampleText = @"@@EndOfDayOnExchanges.Table@@
@@FieldsExamples.CommonExample()@@
")]
    internal class EndOfDayOnExchanges : BaseNonmodalCommand<IEndOfDayOnExchangeSettingsForm, EndOfDayOnExchangesSettings, EndOfDayOnExchangesFieldsCmd>
    {
        private readonly IArchiveComProvider _archiveComProvider;
        private readonly IUniversalFieldsProvider _fieldsProvider;
        private readonly ITradingInstrumentsProvider _tradingInstrumentsProvider;

        public EndOfDayOnExchanges(IArchiveComProvider archiveComProvider,
                                   IUniversalFieldsProvider fieldsProvider,
                                   ITradingInstrumentsProvider tradingInstrumentsProvider)
        {
            _archiveComProvider = archiveComProvider;
            _fieldsProvider = fieldsProvider;
            _tradingInstrumentsProvider = tradingInstrumentsProvider;
        }

        protected override void SetForm(IEndOfDayOnExchangeSettingsForm form, EndOfDayOnExchangesSettings settings, Worksheet worksheet)
        {
            // The picker runs the ExchangeTree command only when the form invokes the delegate.
            form.ExchangesDictionary = () => RunCommand<ExchangeTree>();
        }

        protected override EndOfDayOnExchangesSettings GetDefaultSettings(Worksheet worksheet)
        {
            // Both dates have Unspecified kind. AddMonths(-1) keeps the day of the month where the
            // earlier month has it, and otherwise clamps to that month's last day.
            return new EndOfDayOnExchangesSettings
            {
                DateFromValueAddress = new ValueAddress<DateTime?>
                {
                    Value = DateTime.Today.ToUnspecified().AddMonths(-1)
                },
                DateToValueAddress = new ValueAddress<DateTime?>
                {
                    Value = DateTime.Today.ToUnspecified()
                }
            };
        }

        public override async Task<ListObjectUpdateOptions> GetUpdateOptionsAsync(EndOfDayOnExchangesSettings settings)
        {
            var fields = _fieldsProvider.GetFields<EndOfDayOnExchangeFieldsEx>()
                                        .GetSelectedTuple(settings.SelectedFields, settings.HeaderType);
            var exchTree = await _tradingInstrumentsProvider.GetExchangeTreeAsync();
            // Null means no trade-site filter and is chosen when no codes are set. Otherwise the
            // codes are looked up in the exchange tree and each found item's id is parsed as an
            // int. Ids that fail to parse become 0 and are dropped along with non-positive ones,
            // so ids 12, abc and 0 give [12]. If none survive, an empty array is sent rather than
            // null.
            var tradeSites = settings.TradeSites == null || settings.TradeSites.Codes.HasNothing()
                ? (int[]) null
                 : SimpleCacheFactory.CreateExchangeTreeCache(exchTree)
                                    .FindItems(settings.TradeSites.Codes).entity.Values
                                    .Select(v => int.TryParse(v.GetId(), out var result) ? result : 0)
                                    .Where(v => v > 0)
                                    .ToArray();

            var data = await _archiveComProvider.EndOfDayOnExchangesAsync(
                settings.Codes,
                tradeSites,
                null,
                settings.DateFromValueAddress.Value,
                settings.DateToValueAddress.Value,
                fields.ModelFields.ToArray(),
                settings.IsOfficial
            );

            return fields.GetCommonOptions(data, settings);
        }
    }
}
