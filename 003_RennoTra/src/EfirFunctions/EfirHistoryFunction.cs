/*
 * Provides the EfirHistory worksheet function, which loads historical data for one instrument and
 * writes it as a table from the calling cell. The call is prepared, the history provider turns the
 * arguments into a request, and the fetch runs inside ReturnCall, which reports the request's
 * warnings and errors and then runs queued operations. Inside the fetch, old output is cleared
 * when AutoClean is set. An empty period gives an info message and a blank cell, and overlap with
 * the request's range gives #VALUE!.
 */
using Common;
using Common.TableExtensions;
using Efir.DataHub.Models.Models;
using RennoTra.Models.SheetFunctions;
using RennoTra.Operations;
using RennoTra.Providers;
using System;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using ExcelDna.Integration;

namespace RennoTra.EfirFunctions
{
    internal class EfirHistoryFunction : BaseTableFunction
    {
        private readonly IHistoryProvider _historyProvider;

        public EfirHistoryFunction(FunctionRequirements requirements, IHistoryProvider historyProvider, IOperationsFactory factory)
            : base(requirements, factory)
        {
            _historyProvider = historyProvider;
        }

        [ExcelFunction(
            Description = "Загружает из EFIR исторические данные по одному инструменту",
            Category = EfirFunctionsCategory,
            IsVolatile = false)]
        public object EfirHistory(
            [ExcelArgument(Name = "Id", Description = "Идентификатор инструмента")]
            [DefaultValue(null)] object id,
            [ExcelArgument(Name = "Params",
                Description = "Параметры запроса. Пример: BEGDATE=01.01.2013; ENDDATE=31.05.2013; STEP=1D; ROWNUM=1000")]
            object parameters,
            [ExcelArgument(Name = "Fields", Description = "Список полей - строка или диапазон ячеек с именами. Пример: TIME;BID;ASK;LAST")]
            object fields,
            [ExcelArgument(Name = "Sort", Description = "Правило сортировки. Пример: TIME=D")]
            object sort,
            [ExcelArgument(Name = "ShowHeader",
                Description =
                    "(необязательный) Флаг (0 или 1), указывающий на необходимость загрузки имен столбцов")]
            [DefaultValue(true)] object showHeader,
            [ExcelArgument(Name = "Isin", Description = "ISIN инструмента (может задаваться вместо Id)")]
            [DefaultValue(null)] object isin,
            [ExcelArgument(Name = "TradeSite", Description = "(необязательный) Идентификатор ID из справочника «Торговые площадки» или код режима торгов МБ (BOARDID). Используется для уточнения указанного Isin")]
            [DefaultValue(null)] object tradeSite,
            [ExcelArgument(Name = "Auto Clean", Description = "(необязательный) Автоматически очищать использованную область под таблицей (по умолчанию - да)")]
            [DefaultValue(true)] object autoClean,
            [ExcelArgument(Name = "Official", Description = "(необязательный) Выгрузить официальные итоги торгов (по умолчанию - нет)")]
            [DefaultValue(false)]
            object official)
        {
            var prepared = PrepareCall(MethodInfo.GetCurrentMethod(), id, parameters, fields, sort, showHeader, isin, tradeSite, autoClean, official);
            if (prepared.HasError)
                return prepared.Error;

            // When the request cannot be built, ErrorReport returns #VALUE! if the request carries
            // an Error, and null when it carries only warnings.
            if (!_historyProvider.TryCreateRequest(prepared, out HistoryExcelRequest request))
                return ErrorReport(request);

            object CallWrapper()
            {
                // Blocks on the provider's async fetch run on the thread pool. ReturnCall decides
                // whether this wrapper itself runs inline or through ExcelAsyncUtil.
                var data = Task.Run(async () => await _historyProvider.GetData(request)).Result;
                if (data == null)
                    return GenericError(prepared, "Не удалось получить исторические данные");

                // Clearing comes before the emptiness check, so a period with no rows still
                // removes an earlier table. The width is the requested field count, or the data's
                // width when no fields were given.
                if (request.AutoClean)
                {
                    var cols = request.Fields?.Length ?? data.Width;
                    request.ClearUsedRange(Factory, cols);
                }

                if (!data.Data.Any())
                {
                    // Names the instrument by ISIN when one is given, and otherwise by Id.
                    var info = request.Isin ?? $"{request.Id}";
                    GenericInfo(prepared, $"Исторические данные по инструменту {info} за указанный период отсутствуют");
                    return "";
                }

                // The full range the table would occupy from the caller is checked against the
                // request before anything is written.
                if (request.IntersectsWith(data.GetEntireRange(request.Caller)))
                    return IntersectionError(prepared);

                // The value RowsToTableOperation returns is what the calling cell shows.
                return data.RowsToTableOperation(request.Caller, Factory);
            }

            return ReturnCall(prepared, request, CallWrapper);
        }
    }
}
