/*
 * Loads the G-curve parameters for every date in the chosen period and outputs all
 * GCurveOFZResponseEx fields. Captions come from the field descriptions, and the dt column gets a
 * fixed date-time format. Unlike the configurable commands, the user picks no fields here, so no
 * selection is applied.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using DataHubAdapter;
using DocumentationToolbox;
using DocumentationToolbox.Attributes;
using RennoTra.Commands.BaseCommands;
using RennoTra.Forms;
using RennoTra.Models;
using RennoTra.Providers;

namespace RennoTra.Commands.ExchangeResultsHandler
{
    [CommandRole(CommandRole.ListUpdateCommand)]
    [Documentation(NameText = "КБД параметры",
        AdditionalText = @"<FilesTable.""05. КБД параметры.xlsx"">
Получает параметры КБД (G-кривая коэффициентов модели Нельсона-Сигеля-Свенсона, индекс RUGBY) на  интервале дат.@@KBDParams.Form@@",
        ExampleText = @"@@KBDParams.Table@@",
        RemarkText = @"Выходная таблица КБД_параметры включает следующие столбцы:
@@KBDParams.Remarks@@

")]
    internal class KBDParams : BaseNonmodalCommand<ISelectPeriodForm, PeriodSettings, KBDParamsFieldsCmd>
    {
        private readonly IBondComProvider _bondProvider;
        private readonly IUniversalFieldsProvider _fieldsProvider;

        public KBDParams(IBondComProvider bondProvider,
                         IUniversalFieldsProvider fieldsProvider) : base(fieldsProvider)
        {
            _bondProvider = bondProvider;
            _fieldsProvider = fieldsProvider;
        }

        public override async Task<ListObjectUpdateOptions> GetUpdateOptionsAsync(PeriodSettings settings)
        {
            // One provider call returns the rows for the whole range, and they are bound below as
            // typed GCurveOFZResponseEx data.
            var data = await _bondProvider.GetGCurvePeriodAsync(settings.DateFromValueAddress.Value,settings.DateToValueAddress.Value);
           
            // The descriptors are fetched once and feed both the captions and the formats, so both
            // follow the same field list and order.
            var modelFields = _fieldsProvider.GetFields<GCurveOFZResponseEx>();

            var fieldsFormats = modelFields.Select(f => f.Code).GetFieldsFormats(new []{("dt","DD.MM.yyyy hh:mm:ss")});
            return new ListObjectUpdateOptions<GCurveOFZResponseEx>(data)
            {
                Captions = modelFields.GetCaptions(HeaderTypes.Description),
                Formats = fieldsFormats
            };
        }
    }
}
