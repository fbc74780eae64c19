/*
 * Exposes an Excel function that returns market risk figures for one instrument as a table written
 * from the calling cell. The prepared call is turned into a request by the market-rates provider
 * itself rather than by the generic parser. The same provider then fetches the table for that
 * request. The table is written only if the range it would cover does not intersect the request;
 * otherwise an intersection error is returned.
 */
using System.ComponentModel;
using System.Reflection;
using System.Threading.Tasks;
using Common;
using Common.TableExtensions;
using RennoTra.Commands;
using RennoTra.Models;
using RennoTra.Operations;
using RennoTra.Providers;
using ExcelDna.Integration;
using RennoTra.EfirFunctions;

namespace RennoTra.ElrolorFunctions;

/// <summary>
/// Рыночные риски по заданному инструменту.
/// </summary>
internal class FondMarketRatesFunction : BaseTableFunction {
    private readonly IFondMarketRatesProvider _fondMarketRatesProvider;
    
    public FondMarketRatesFunction(FunctionRequirements requirements,
        IFondMarketRatesProvider fondMarketRatesProvider, IOperationsFactory factory) : base(requirements, factory) {
        _fondMarketRatesProvider = fondMarketRatesProvider;
    }

    [ExcelFunction(Description = @"Рыночные риски по заданному инструменту", 
        Category = "BRIDAZO Functions", IsVolatile = false)]
    public object FondMarketRates(
        [ExcelArgument(Name = "ID", Description = "Идентификатор инструмента: ISIN, RegCode, NRD, Fintool ID")] string id,
        [ExcelArgument(Name = "DateR", Description = "Дата расчета")] object date,
        [ExcelArgument(Name = "Quantity", Description = "(необязательный) Количество бумаг инструмента ID в шт")]
        [DefaultValue(null)]
        object quantity,
        [ExcelArgument(Name = "Range", Description = "(необязательный) Диапазон (1, 2 или 3, по умолчанию 3)")]
        [DefaultValue(RiskRange.Range3)] object range,
        [ExcelArgument(Name = "IDKO", Description = "(необязательный) идентификатор клиринговой организации (по умолчанию 1 - НКЦ)")]
        [DefaultValue(1)] object idko,
        [ExcelArgument(Name = "Fields", Description = "(необязательный) Поля для вывода")]
        [DefaultValue(null)] object fields,
        [ExcelArgument(Name = "Show header", Description = "(необязательный) Отображать заголовки полей (0 (по умолчанию) - не отображать, 1 - коды, 2 - названия)")]
        [DefaultValue(ShowHeader.No)]
        [AcceptableValues(ShowHeader.No, ShowHeader.Codes, ShowHeader.Names)] object showHeader,
        [ExcelArgument(Name = "Depth", Description = "(необязательный) Глубина поиска в днях (по умолчанию 90)")]
        [DefaultValue(90)] object depth) {
        // Arguments are passed in parameter order next to the reflected method; any preparation
        // error is returned to the cell unchanged.
        CallInfo callInfo= PrepareCall(MethodBase.GetCurrentMethod(), id, date, quantity, range, idko, fields, showHeader, depth);
        if (callInfo.HasError) {
            return callInfo.Error;
        }

        // Request building is delegated to the provider; on failure the request object itself is
        // passed to ErrorReport to form the cell result.
        if (!_fondMarketRatesProvider.TryCreateRequest(callInfo, out var request))
            return ErrorReport(request);
            
        return ReturnCall(callInfo, request, () => {
            // The asynchronous fetch runs through Task.Run and is blocked on with Result, so the
            // callback stays synchronous; a failed task surfaces here as an AggregateException.
            var table = Task.Run(async () => await _fondMarketRatesProvider.GetFondMarketRates(request)).Result;
            // GetEntireRange gives the cells the table would occupy starting at the caller; if
            // they intersect the request, IntersectionError is returned instead of a table
            // operation.
            if (!request.IntersectsWith(table.GetEntireRange(request.Caller))) return table.RowsToTableOperation(request.Caller, Factory);
            return IntersectionError(callInfo);
        });
    }
}
