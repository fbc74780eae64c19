/*
 * Answers the Excel array function EfirVaRMatrix, which returns a two-dimensional matrix of VaR
 * risk factors (correlation by default, or covariance). The arguments are parsed against their
 * RennoTraArgument declarations, and the risk provider then builds the matrix from the parsed
 * call.
 */
using System;
using Common;
using RennoTra.Providers;
using ExcelDna.Integration;
using ExcelDna.Integration.Extensibility;

namespace RennoTra.EfirFunctions
{
    class EfirVaRMatrixFunction : BaseArrayFunction
    {
        private readonly IRiskProvider _provider;

        public EfirVaRMatrixFunction(FunctionRequirements requirements, IRiskProvider provider) : base(requirements)
        {
            _provider = provider;
        }

        [ExcelFunction(Description = "Возвращает двумерный массив - корреляционную матрицу факторов риска VaR",
            Category = "EFIR Functions", IsVolatile = false)]
        public object EfirVaRMatrix([RennoTraArgument(Name = "Date", Type = typeof(DateTime),
                Description = "Строка или ячейка в формате: DD.MM.YYYY")]
            object date,
            [RennoTraArgument(Name = "Risk Factors", Type = typeof(int[]),
                Default = null, Description = "(опционально) Номера риск-факторов")]
            object[] riskFactors,
            [RennoTraArgument(Name = "Model ID", Type = typeof(long?), Default = null,
                Description = "(опционально) Номер расчетной модели. По умолчанию, используется активная модель")]
            object modelId,
            [RennoTraArgument(Name = "Matrix Type", Default = MatrixType.Correlation,
                Description = "(опционально) Тип матрицы:\n0 - корреляционная,\n1 - ковариационная")]
            object matrixType)
        {
            // The arguments must be listed in the same order as the method signature so that each
            // one meets its declared type and default.
            var prepared = PrepareParsedCall(System.Reflection.MethodBase.GetCurrentMethod(), date, riskFactors, modelId, matrixType);
            // The provider result is treated as an object[,] here, unlike the one-dimensional
            // result in EfirVaRData. It is extended to the calling range with false passed as the
            // second argument.
            return prepared.HasError
                ? ErrorReport(prepared, null)
                : ReturnCall(prepared, () =>
                    ((object[,])_provider.GetVaRMatrix(prepared)).ExtendArrayToRange(prepared, false));
        }
    }
}
