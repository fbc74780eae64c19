/*
 * Exposes an Excel function that aggregates historical archive data for one instrument over a date
 * range at a chosen step. PrepareCall checks the arguments. The injected provider converts the
 * checked call into a HistoryAggRequest and later returns the aggregated rows for that request.
 * Inside ReturnCall the rows are fetched synchronously and passed to ExtendArrayToRange together
 * with the prepared call, which produces the cell result.
 */
#nullable enable

namespace RennoTra.EfirFunctions
{
    using global::Common;
    using DataHubAdapter;
    using Efir.DataHub.Models.Models.Archive;
    using RennoTra.Helpers;
    using RennoTra.Operations;
    using RennoTra.Providers;
    using ExcelDna.Integration;
    using System.ComponentModel;
    using System.Reflection;
    using System.Threading.Tasks;

    /// <summary>
    /// Функции получения данных и информации по инструментам
    /// </summary>
    class EfirHistoryAggFunction : BaseArrayFunction
    {
        /// <summary>
        /// Builds the request and fetches the data, so this class only wires Excel arguments to it.
        /// </summary>
        private readonly IEfirHistoryAggProvider _historyAggProvider;
        public EfirHistoryAggFunction(FunctionRequirements requirements, IEfirHistoryAggProvider historyAggProvider) : base(requirements)
        {
            _historyAggProvider = historyAggProvider;
        }

        #region Загрузка и агрегация архива
        /// <summary>
        /// Only dateFrom, dateTo and fields have no default. Isin, trade site and ID_ISS default to
        /// null, and step defaults to "DO" and is limited to the seven listed values.
        /// </summary>
        [ExcelFunction(Description = "Агрегирует исторические данные EFIR по одному инструменту", Category = "EFIR Functions", IsVolatile = false)]
        public object EfirHistoryAgg
        (
            [DefaultValue(null!)]
            [ExcelArgument(Name = "Isin", Description = "ISIN инструмента")] object isin,

            [ExcelArgument(Name = "Date From", Description = "Начальная дата")] object dateFrom,
            [ExcelArgument(Name = "Date To", Description = "Конечная дата")] object dateTo,

            [ExcelArgument(Name = "Step", Description = "Шаг агрегируемых данных: T - тики;\n" +
                                                        "1, 5, 30, 60 - соответствующие минутные срезы;\n" +
                                                        "D, DO - дневные срезы и оф. итоги")]
            [AcceptableValues("T", "1", "5", "30", "60", "D", "DO")]
            [DefaultValue("DO")] object step,

            [ExcelArgument(Name = "Fields", Description = "Поля архива и виды агрегации.\n" +
                                                          "Пример: VAL_ACC.AVG;DEAL_ACC.SUM")]
            object fields,

            [ExcelArgument(Name = "Trade Site", Description = "(необязательный) Идентификатор ID из справочника «Торговые площадки» или код режима торгов МБ (BOARDID)", AllowReference = true)]
            [DefaultValue(null!)] object exchangeIdOrBoardId,

            [ExcelArgument(Name = "ID_ISS", Description = "(необязательный) Идентификатор EFIR инструмента, задается вместо Isin и Trade Site", AllowReference = true)]
            [DefaultValue(null!)] object idIss
        )
        {
            // The arguments are passed in parameter order together with this method's metadata.
            var prepared = PrepareCall(MethodBase.GetCurrentMethod()!,
            [
                isin, dateFrom, dateTo, step, fields, exchangeIdOrBoardId, idIss
            ]);

            // A failed check is returned directly as the cell value.
            if (prepared.HasError)
                return prepared.Error!;

            if(!_historyAggProvider.TryCreateRequest(prepared, out HistoryAggRequest request))
            {
                // Request-building failures are reported from the request object the provider
                // returned.
                return ErrorReport(request);
            }

            return ReturnCall(prepared, request, () =>
            {
                // Starts the provider's async fetch on the thread pool and waits for the rows.
                var rows = Task.Run(async () => await _historyAggProvider.GetData(request)).Result;                
                // The rows are not returned as they are; they go through ExtendArrayToRange with
                // the prepared call first.
                return rows.ExtendArrayToRange(prepared);
            });
        }
        #endregion
    }
}
