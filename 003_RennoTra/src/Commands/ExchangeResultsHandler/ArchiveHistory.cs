/*
 * Builds a history table for one instrument from per-minute or daily bars over a date range, and
 * turns it into Excel list options. GetUpdateOptionsAsync passes the settings straight to the
 * history provider: instrument, range, step, selected fields, row limit, official flag, sort and
 * trade site. It then adjusts the selected field descriptors and joins them with the returned
 * data. InitSettings gives the settings the exchange-tree and board commands as lazy pickers.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using DataHubAdapter;
using DocumentationToolbox;
using DocumentationToolbox.Attributes;
using Efir.DataHub.Models.Models.Moex;
using RennoTra.Commands.BaseCommands;
using RennoTra.Commands.SearchHandler;
using RennoTra.Models;
using RennoTra.Providers;

namespace RennoTra.Commands.ExchangeResultsHandler
{
    [CommandRole(CommandRole.ListUpdateCommand, CommandRole.ConfigurableCommand)]
    [Documentation(NameText = "История торгов",
        CommandNameSynonyms = "РежимИстория, hist_mode",
        AdditionalText = @"<FilesTable.""История.xlsx"">
Запрашивает ежеминутные или ежедневные данные по инструменту решения за каждую торговую сессию на интервале дат. Можно указать временные рамки торговых сессий и формат будущих метаданных: режим вывода информации (горизонтальный, вертикальный, гибридный), состав выводимых полей, ограничения на количество выводимых строк данных.@@ArchiveHistory.Form@@",
        AddParamsText = "ХотяБыОдно",
        ExampleText = @"@@ArchiveHistory.Table@@
@@FieldsExamples.CommonExample()@@
",
        RemarkText = @"Выходная таблица лента_истории формат С1 сдвиг 2 0 включает следующие столбцы:
1. Дата
2. Время начала интервала
3. Время окончания интервала
4. Цена открытия
5. Наибольшая цена
6. Наименьшая цена
7. Цена закрытия

@@ArchiveHistory.Remarks@@")]
    internal class ArchiveHistory : BaseUniversalFormCommand<ArchiveHistorySettings, ArchiveHistoryFieldsCmd>
    {
        private readonly IHistoryProvider _historyProvider;

        public ArchiveHistory(IHistoryProvider historyProvider,
                              IUniversalFieldsProvider fieldsProvider)
            : base(fieldsProvider)
        {
            _historyProvider = historyProvider;
        }

        protected override void InitSettings(ArchiveHistorySettings settings)
        {
            // These are delegates, not results, so the tree and board lists are fetched only when
            // the settings invoke them.
            settings.ExchangeTree = () => RunCommand<ExchangeTree>();
            settings.MoexBoards = () => RunCommand<MoexBoards>();
        }

        public override async Task<ListObjectUpdateOptions> GetUpdateOptionsAsync(ArchiveHistorySettings settings)
        {
            // A missing start or end date address falls back to today, so a range with neither set
            // asks for the current day only.
            var data = await _historyProvider.GetHistoryAsync(
                                settings.Instrument.Value,
                                settings.DateFromValueAddress?.Value ?? DateTime.Today,
                                settings.DateToValueAddress?.Value ?? DateTime.Today,
                                settings.Step.Value,
                                settings.SelectedFields,
                                settings.RowsCount.Value,
                                settings.Official.Value,
                                settings.SortField?.Value,
                                settings.SortDirection.Value,
                                settings.TradeSite.Value);

            var fields = GetCommandFields()
               .GetSelected(settings.SelectedFields);

            //Если шаг не дневной, то меняем формат вывода колонки времени
            if (settings.Step.Value != HistoryStep.Step_1D)
            {
                // A step such as one minute gives several rows per day, so the time column must
                // show the time of day. The descriptor is changed before GetSelectedTuple runs
                // below, so the new format reaches the output. If no selected field has the code
                // "time", the formats stay as they are.
                var timeField = fields.FirstOrDefault(v => v.Code.EqualsInvariant("time"));
                if (timeField != null)
                    timeField.NumberFormat = ExcelNumberFormat.DateTime;
            }

            return fields
               .GetSelectedTuple(settings.SelectedFields, settings.HeaderType)
               .GetCommonOptions(data, settings);
        }
    }
}
