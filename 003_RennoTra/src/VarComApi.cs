/*
 * Builds VaR portfolios from sheet data and forwards revaluation, exceedance and trading-history
 * requests to the provider resolved from Container. GetVarPortfolio is written out by hand: it
 * checks and parses the range, maps the rows to VarPortfolioRow, fills each TypedId, then wraps
 * the list. The other methods pass raw arguments to MakeComCallAsync.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Reflection;

using RennoTra.Helpers;
using RennoTra.Providers;

using Common;
using RennoTra.Common;

namespace RennoTra
{
    [Description("Расчет Value at Risk & Expected Shortfall")]
    [Guid("9245f732-c5da-11ea-8d9e-00155d642227")]
    [ClassInterface(ClassInterfaceType.None)]
    [ComVisible(true)]
    public class VarComApi : BaseComApi, IVarComApi
    {
        private readonly IVarProvider _provider = Container.Resolve<IVarProvider>();

        /// <summary>
        /// Создает портфель инструментов из указанного диапазона
        /// </summary>
        /// <param name="source">Ссылка на диапазон листа</param>
        [Description("Создает портфель инструментов из указанного диапазона")]
        public IVarPortfolio GetVarPortfolio([Description("Ссылка на диапазон листа")]object source)
        {
            // Runs before any check, so even a null source reaches the telemetry call.
            Telemetry.AddCOMRecord(MethodBase.GetCurrentMethod(), TemplatesTelemetry);

            // A null source throws ArgumentNullException, while a value that fails to parse only
            // logs an error and returns null.
            if (source == null)
            {
                throw new ArgumentNullException(nameof(source));
            }

            if (!source.TryParse(out object[,] data))
            {
                Logger.Error("GetVarPortfolio - Не удалось разобрать аргумент как массив ");
                return null;
            }

            // Counts columns from the bounds of the second dimension. A 1-based array with columns
            // 1 to 5 gives 4 and passes; columns 1 to 4 gives 3 and is rejected.
            if (data.GetUpperBound(1) - data.GetLowerBound(1) < 4)
            {
                Logger.Error("GetVarPortfolio - В массиве портфеля должно быть не менее 5 колонок");
                return null;
            }

            // Maps the array to VarPortfolioRow with withHeader set to false. Each row then gets a
            // TypedId built from its Isin and Type.
            var model = data.ToModel<VarPortfolioRow>(withHeader: false);
            model.ForEach(v => v.TypedId = new TypedId(v.Isin, v.Type));
            return new VarPortfolio(model);
        }

        [Description("Переоценка портфеля")]
        public double GetRevaluation(object portfolio, object date, double alpha, int tVar, bool curRisk)
            => MethodBase.GetCurrentMethod().MakeComCallAsync(this, _provider.GetPortfolioRevaluationAsync, portfolio, date, alpha, tVar, curRisk).GetValue<double>();

        /// <summary>
        /// The lambda reorders the arguments. COM callers give portfolio, depth, date, alpha,
        /// curRisk, while GetExceedanceAsync receives portfolio, date, alpha, curRisk, depth.
        /// </summary>
        [Description("Расчет величины X, числа превышений переоценки портфеля над VaR на заданной глубине")]
        public double GetAdjustedVarError(object portfolio, int depth, object date, double alpha, bool curRisk)
            => MethodBase.GetCurrentMethod().MakeComCallAsync(this,
                (object[,] p, int d, DateTime calcDate, double a, bool risk) => _provider.GetExceedanceAsync(p, calcDate, a, risk, d),
                portfolio, depth, date, alpha, curRisk).GetValue<double>();

        /// <summary>
        /// The generic provider method is closed over IVarPortfolioRow. from and to are plain
        /// DateTime values, and step, sort and official default to D, TIME=D and false.
        /// </summary>
        [Description("Выгружает историю торгов по портфелю")]
        public ITableResult GetArchiveHistory(IVarPortfolio portfolio, DateTime from, DateTime to, string step = "D", string sort = "TIME=D", bool official = false)
            => MethodBase.GetCurrentMethod().MakeComCallAsync(this, _provider.ArchiveHistoryAsync<IVarPortfolioRow>, portfolio, from, to, step, sort, official).GetTableResult();
    }
}
