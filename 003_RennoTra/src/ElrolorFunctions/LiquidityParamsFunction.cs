/*
 * Exposes an Excel function that returns four liquidity model parameters for an instrument on a
 * date and trade direction. After the arguments are parsed into a LiquidityParametersRequest, the
 * target sheet area may be cleared synchronously. The callback then fetches the parameters from
 * the risk API using a date adjusted by the working-days provider. Results come back either as a
 * plain array, as a row or a column, or as a table operation with headers and comments. In both
 * cases the columns are defined by the ILiquidityParamsFields interface.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using System.Threading.Tasks;
using Common;
using Common.RowExtensions;
using Common.TableExtensions;
using DataHubAdapter;
using Efir.DataHub.Models.Models;
using Efir.DataHub.Models.Models.Risk;
using Efir.DataHub.Models.Requests.V2.Risk;
using RennoTra.Operations;
using RennoTra.Providers;
using ExcelDna.Integration;
using RennoTra.EfirFunctions;
using IFields = Efir.DataHub.Models.Models.IFields;

namespace RennoTra.ElrolorFunctions;

/// <summary>Параметры ликвидности инструмента</summary>
internal class LiquidityParamsFunction : BaseTableFunction {
    private readonly IRiskApi _api;
    private readonly IWorkingDaysProvider _workingDaysProvider;

    public LiquidityParamsFunction(FunctionRequirements requirements, IRiskApi api, IOperationsFactory factory, IWorkingDaysProvider workingDaysProvider)
        : base(requirements, factory) {
        _api = api;
        _workingDaysProvider = workingDaysProvider;
    }

    /// <summary>
    /// The numeric values are sent to the API as they are: -1 for buy, which is the argument
    /// default, and 1 for sell.
    /// </summary>
    internal enum OperationDirection {
        Buy = -1,
        Sell = 1
    }

    [ExcelFunction(Description = "Параметры ликвидности инструмента", Category = "ELROLOR Functions"
        , IsVolatile = false, IsMacroType = false, IsThreadSafe = true)]
    public object LiquidityParams([ExcelArgument(Name = "Id",
        Description = "Идентификатор инструмента: ISIN, RegCode, NRD, Fintool ID, ELROLOR, Trade Code",
        AllowReference = true)]
        object id,
        [ExcelArgument(Name = "Date", Description = "Строка или ячейка в формате: DD.MM.YYYY", AllowReference = true)]
        object date,
        [ExcelArgument(Name = "Operation",
        Description = "Направление операции:\n-1 - покупка (buy, по умолчанию),\n1 - продажа (sell)", AllowReference = true)]
        [DefaultValue(OperationDirection.Buy)]
        object operation,
        [ExcelArgument(Name = "On Xls Sheet",
        Description = "(необязательный) Флаг вывода результатов:\n0 - массив,\n1 - на лист Excel (по умолчанию)", AllowReference = true)]
        [DefaultValue(true)]
        object onXlsSheet,
        [ExcelArgument(Name = "Is String",
        Description = "(необязательный) Как выводить показатели:\n0 - в столбец,\n1 - в строку (по умолчанию)", AllowReference = true)]
        [DefaultValue(true)]
        object isString,
        [ExcelArgument(Name = "Is Show Names",
        Description = "(необязательный) Флаг вывода заголовков полей", AllowReference = true)]
        [DefaultValue(true)]
        object isShowNames,
        [ExcelArgument(Name = "Auto Clean",
        Description = "(необязательный) Флаг автоматической очистки", AllowReference = true)]
        [DefaultValue(true)]
        object isAutoClean,
        [ExcelArgument(Name = "Clean Width",
        Description = "(необязательный) Ширина автоматически очищаемой области", AllowReference = true)]
        [DefaultValue(null)]
        object cleanWidth,
        [ExcelArgument(Name = "Clean Height",
        Description = "(необязательный) Высота автоматически очищаемой области", AllowReference = true)]
        [DefaultValue(null)]
        object cleanHeight) {
        // Arguments are passed in the same order as the method's parameters, together with the
        // reflected method.
        CallInfo prepared = PrepareCall(MethodBase.GetCurrentMethod(), id, date, operation, onXlsSheet, isString, isShowNames, isAutoClean, cleanWidth, cleanHeight);
        if (prepared.HasError) return prepared.Error;

        if (!BaseParamsParser.TryCreateRequest(prepared, out LiquidityParametersRequest request))
            return ErrorReport(request);

        // Clearing runs before ReturnCall, on every call that gets this far, whatever the later
        // fetch returns.
        ClearSheetArea(request);

        return ReturnCall(prepared, request, () => {
            // The async fetch is blocked on through Task.Run, so a failed task raises an
            // AggregateException from Result inside the callback.
            var response = Task.Run(async () => await GetLiquidityParams(request)).Result;

            // A null value list is returned as the #VALUE! error.
            if (response == null) {
                return ExcelError.ExcelErrorValue;
            }

            // Array mode: values are read for the interface's own property names, and the array is
            // returned as built when IsString is set and transposed otherwise, so one flag
            // switches between row and column layout.
            if (!request.OnXlsSheet) {
                var buf = response.GetValuesArray(typeof(ILiquidityParamsFields).GetExactPropertyNames());
                return request.IsString ? buf : buf.Transposed();
            }

            // Sheet mode: IsShowNames turns on both the code header and the comments placed above
            // it, and IsString chooses horizontal or vertical orientation.
            TableDefinition<ILiquidityParamsFields> inputModel = new TableDefinition<ILiquidityParamsFields>(response) {
                CommentsUsage = DataUsage.Real,
                ShowComments = request.IsShowNames,
                ShowHeader = request.IsShowNames ? ShowHeader.Codes : ShowHeader.No,
                Orientation = request.IsString ? Orientation.Horizontal : Orientation.Vertical,
                CommentsLocation = CommentsLocation.Up,
                HeaderUppercase = true
            };
            return inputModel.RowsToTableOperation(request.Caller, Factory);
        });
    }

    /// <summary>
    /// Builds the API request, replacing the date with the working-days provider's
    /// previous-or-current result and casting the direction to -1 or 1.
    /// </summary>
    private async Task<IEnumerable<LiquidityParamsFieldsEx>> GetLiquidityParams(LiquidityParametersRequest request) {
        var apiRequest = new LiquidityParamsRequest {
            id = request.Id,
            date = await _workingDaysProvider.GetPreviousOrCurrentAsync(request.Date),
            operation = (int)request.Operation
        };
        var result = await _api.LiquidityParamsAsync<LiquidityParamsRequest, LiquidityParamsFieldsEx>(apiRequest);
        // A failed query only records its text as a generic error on the request; Value is still
        // returned, and the caller checks it only for null.
        if (((IQueryResult)result).Fail)
            request.SetGenericError(result.ToString());
        return result.Value;
    }

    /// <summary>
    /// Acts only when output goes to the sheet and auto-clean is on. Both sizes must be positive,
    /// otherwise a warning is added and nothing is cleared; for example, width 5 with height 0
    /// warns that the height is not set.
    /// </summary>
    private void ClearSheetArea(LiquidityParametersRequest request) {
        if (!request.OnXlsSheet || !request.IsAutoClean)
            return;

        if (request.CleanHeight <= 0 || request.CleanWidth <= 0) {
            request.Warnings.Add($"Не задана {(request.CleanHeight == 0 ? "высота" : "ширина")} автоочистки");
        } else if (!request.ClearSheetArea(Factory, request.CleanWidth, request.CleanHeight))
            GenericError(request.CallInfo, "Функция ссылается на ячейку в области очистки.");
    }

    /// <summary>
    /// Lets the API's LiquidityParamsFields be read as ILiquidityParamsFields by explicitly mapping
    /// each interface property to the inherited property of the same name.
    /// </summary>
    private class LiquidityParamsFieldsEx : LiquidityParamsFields, ILiquidityParamsFields {
        decimal? ILiquidityParamsFields.omega => omega;
        decimal? ILiquidityParamsFields.ro => ro;
        decimal? ILiquidityParamsFields.gamma => gamma;
        decimal? ILiquidityParamsFields.volmax => volmax;
    }

    /// <summary>
    /// Defines the output columns: the property names serve as field codes, and each ExcelColumn
    /// text describes its column.
    /// </summary>
    private interface ILiquidityParamsFields : IExcelRow, IFields {
        [ExcelColumn("Экспоненциальное среднее логарифма объема, который надо купить/продать для сдвига цены на минимальный шаг")]
        public decimal? omega { get; }
        [ExcelColumn(
            "Экспоненциальное среднее разности между оценкой лучшей цены покупки/продажи, рассчитанной по модели, и фактическим значением лучшей цены")]
        public decimal? ro { get; }
        [ExcelColumn("Экспоненциальное среднее стандартной ошибки модели")]
        public decimal? gamma { get; }
        [ExcelColumn("Максимальный объем покупки/продажи, для которого применима модель оценки сдвига цены")]
        public decimal? volmax { get; }
    }

    /// <summary>
    /// Parsed arguments filled by TryCreateRequest; the parameters' DefaultValue attributes make
    /// OnXlsSheet, IsString, IsShowNames and IsAutoClean default to true.
    /// </summary>
    internal class LiquidityParametersRequest : ExcelInvokeParams {
        public string Id { get; set; }
        public DateTime Date { get; set; }
        public OperationDirection Operation { get; set; }
        public string[] Fields { get; set; }
        public bool OnXlsSheet { get; set; }
        public bool IsString { get; set; }
        public bool IsShowNames { get; set; }
        public bool IsAutoClean { get; set; }
        /// <summary>
        /// Clean area size; a value of zero or below stops the clearing and adds a warning instead.
        /// </summary>
        public int CleanWidth { get; set; }
        public int CleanHeight { get; set; }
    }
}
