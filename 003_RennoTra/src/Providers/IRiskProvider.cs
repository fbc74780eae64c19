using Common;
namespace RennoTra.Providers
{
    using System;
    using System.Threading.Tasks;
    using Efir.DataHub.Models.Models.Risk;
    using Efir.DataHub.Models.Requests.V2.Risk;
    using Efir.DataHub.Models;
    using BridaZo.Common.RateForRiskGroup;

    /// <summary>
    /// VaR matrices, liquidity adjustments and risk marks for Excel calls.
    /// </summary>
    public interface IRiskProvider
    {
        /// <summary>
        /// Метод возвращает матрицу VaR для:
        /// 1 - значения рисковых факторов из сторонней выборки;
        /// 2 - матрицу рисковых факторов; 
        /// 3 - значения рисковых факторов из экземпляра Marking.
        /// </summary>
        /// <param name="date">Дата значений рисковых факторов</param>
        /// <param name="matrixType">Тип возвращаемой матрицы</param>
        object[,] GetVaRMatrix(long? modelId, DateTime date, MatrixType matrixType, int[] riskFactors);

        /// <summary>
        /// Метод возвращает матрицу VaR из marking.
        /// </summary>
        /// <param name="callInfo">Вызов из Excel</param>
        object[,] GetVaRMatrix(CallInfo callInfo);
        /// <summary>
        /// Liquidity adjustment for one instrument on one date.
        /// </summary>
        Task<LiquidityAdjustmentResponseExt> GetLiquidityAdjustmentAsync(TypedId id, DateTime date);
        /// <summary>
        /// Same data as GetLiquidityAdjustmentAsync, reduced to the requested fields as an array
        /// for a cell range.
        /// </summary>
        Task<object[]> GetLiquidityAdjustmentArrayAsync(TypedId id, DateTime date, string[] fields);
        /// <summary>
        /// Parses the Excel call itself to produce one row of VaR values.
        /// </summary>
        object[] GetVaRData(CallInfo call);

        /// <summary>
        /// Метод возвращает признак наличия марки риска у переданной ценной бумаги.
        /// </summary>
        /// <param name="callInfo">Информация о функции из Excel</param>
        /// <param name="isin">Код ISIN ценной бумаги, по которой выполняется проверка</param>
        /// <param name="date">Дата на которую выполняется проверка</param>
        /// <param name="riskType">Тип марки риска</param>
        /// <param name="edition">Реквизит редакции проверяемых марок риска.
        /// Изменение фильтра выборки по полю на следующее:
        /// -	если задано «Банк России», то команда отбирает строки с этим значением, равным нижнему регистру «банк России»;
        /// -	если задано «НРД», то команда отбирает строки с это значением, равным нажнему регистру «нрд».
        /// </param> 
        PercentRiskType? GetRiskAvailability(CallInfo callInfo, string isin, DateTime date, string riskType, string edition = "");

        /// <summary>
        /// Метод возвращает признак наличия марки риска у переданной ценной бумаги.
        /// </summary>
        /// <param name="callInfo">Информация о функции из Excel</param>
        /// <param name="request">Параметры запроса <see cref="InstrumentHasRiskRequest"/></param>
        PercentRiskType? GetRiskAvailability(CallInfo callInfo, InstrumentHasRiskRequest request);

        /// <summary>
        /// Метод для получения информации о выполнении расчетов VaR на заданную дату.
        /// </summary>
        /// <param name="request">Запрос <see cref="VaRDataRequest"/></param>
        Task<VarDataResponse> GetVarDataAsync(VaRDataRequest request);
    }
}
