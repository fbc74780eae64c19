/*
 * Answers the Excel array function EfirVaRData, which returns an instrument's data for calculating
 * Value at Risk and Expected Shortfall. PrepareParsedCall converts the arguments using the types
 * and defaults declared on each RennoTraArgument. When that succeeds, the risk provider is called
 * with the parsed call, and its one-dimensional result is fitted to the caller's range before it
 * is returned.
 */
using System;
using Common;
using RennoTra.Common;
using RennoTra.Providers;
using ExcelDna.Integration;
using ExcelDna.Integration.Extensibility;

namespace RennoTra.EfirFunctions
{
    /// <summary>
    /// As a BaseArrayFunction, it returns arrays that spill over the calling range.
    /// </summary>
    class EfirVaRDataFunction : BaseArrayFunction
    {
        /// <summary>
        /// The provider reads its inputs from the parsed call object rather than from the raw Excel
        /// arguments.
        /// </summary>
        private readonly IRiskProvider _provider;

        public EfirVaRDataFunction(FunctionRequirements requirements, IRiskProvider provider) : base(requirements)
        {
            _provider = provider;
        }

        [ExcelFunction(Description = "Возвращает данные для расчета Value at Risk и Expected Shortfall",
            Category = "EFIR Functions", IsVolatile = false)]
        public object EfirVaRData(
            [RennoTraArgument(Name = "Id", Type = typeof(string),
                 Description = "Идентификатор инструмента: ISIN, CUR или ID_ISS")]
            string id,
            [RennoTraArgument(Name = "Date", Type = typeof(DateTime),
                Description = "Строка или ячейка в формате: DD.MM.YYYY")]
            object date,
            [RennoTraArgument(Name = "Alpha", Default = 0.99,
                Description = "Доверительный уровень (confidence level) от 0 до 1. Например, 0.99")]
            object alpha,
            [RennoTraArgument(Name = "T_Var", Default = 10, Description = "Временной горизонт риска. Обычно, 10 дней")]
            object tVar,
            [RennoTraArgument(Name = "CUR risk", Default = false, Description = "Признак учета риска в ОВП")]
            object curRisk,
            [RennoTraArgument(Name = "Fields", Type = typeof(string[]),
                Description = "Названия и порядок значений, возвращаемых функцией")]
            [AcceptableModel(typeof(Efir.DataHub.Models.Models.Risk.VarDataResponse))]
            object fields,
            [RennoTraArgument(Name = "Model ID", Type = typeof(int?), Default = null,
                Description = "(опционально) Номер расчетной модели. По умолчанию, используется активная модель")]
            object modelId,
            [RennoTraArgument(Name = "Last known data", Type = typeof(bool), Default = true,
                Description = "(опционально) Возвращать данные за последний рассчитанный день")]
            object lastKnownData)
        {
            // Arguments are parsed against the RennoTraArgument types and defaults, so if alpha
            // is omitted it becomes 0.99 and T_Var becomes 10. The argument list must stay in the
            // same order as the method signature.
            var prepared = PrepareParsedCall(System.Reflection.MethodBase.GetCurrentMethod(), id, date, alpha, tVar, curRisk, fields, modelId, lastKnownData);
            // Parse errors are reported with a null second argument. Otherwise the provider result
            // is treated as an object[] and passed to ExtendArrayToRange, which fits it to the
            // range the formula occupies.
            return prepared.HasError
                ? ErrorReport(prepared, null)
                : ReturnCall(prepared, () => ((object[])_provider.GetVaRData(prepared)).ExtendArrayToRange(prepared));
        }
    }
}
