namespace RennoTra.Providers
{
    using System;
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using RennoTra.Models;
    using Efir.DataHub.Models;
    using Efir.DataHub.Models.Models.Info;

    /// <summary>
    /// General market-data operations such as curves, spreads, enum values and market activity.
    /// </summary>
    public interface IBridaZoComProvider
    {
        /// <summary>
        /// depth limits how many classifier levels come back.
        /// </summary>
        Task<IEnumerable<ClassificationFields>> GetSecQualifierAsync(int depth);

        Task<IEnumerable<EnumValuesFields>> GetEnumValuesAsync(string name);

        /// <summary>
        /// Defaults: 99% confidence, a 10-day horizon, modelId -1 and lastKnownData true.
        /// </summary>
        object[] GetVaRData(string id, DateTime date, double alpha = 0.99, int tVar = 10, bool curRisk = false, string[] fields = null, int modelId = -1, bool lastKnownData = true);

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
        /// Generic over the curve point type, which needs a parameterless constructor so the method
        /// can create it.
        /// </summary>
        T GCurve<T>(DateTime date, double days) where T : IGCurvePoint, new();

        /// <summary>
        /// Returns null when no spread is produced. curveDate is optional and separate from
        /// calcDate.
        /// </summary>
        decimal? GSpread(string id, DateTime calcDate, DateTime? curveDate, string yieldField);

        /// <summary>
        /// Checks a country code against a set of union codes.
        /// </summary>
        bool CheckUnion(string oksmCode, string[] unions);

        /// <summary>
        /// Returns a decimal matrix built over the given periods. beginDate may be null.
        /// </summary>
        decimal[,] YCurve(DateTime? beginDate, DateTime endDate,
            string curveName, string typeYield, string typePeriod, decimal[] periods);

        /// <summary>
        /// Date defaults to null. Sites and periods are integer codes.
        /// </summary>
        Task<IEnumerable<MarketActivityRow>> GetMarketActivityAsync(TypedId[] instrumentsCodes, int[] sites, int[] periods, DateTime? date = null);
    }
}
