/*
 * Declares value-at-risk operations on portfolios, held either as two-dimensional object arrays or
 * as position sequences. It also supplies the working-day sets these operations need and archive
 * history for a portfolio.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using BridaZo.Common;
using BridaZo.Common.Models;
using RennoTra.Models;

namespace RennoTra.Providers
{
    public interface IVarProvider
    {
        Task<double> GetPortfolioRevaluationAsync(object[,] portfolio, DateTime date, double alpha, int tVar,
            bool curRisk);
        Task<double> GetExceedanceAsync(object[,] portfolio, DateTime date, double alpha, bool curRisk,
            int backTestingDepth);
        Task<WorkingDays> GetWorkingDaysForRevaluationAsync(DateTime date);
        Task<WorkingDays> GetWorkingDaysForBacktestingAsync(DateTime date, int depth);
        /// <summary>
        /// Takes a WorkingDays set from the caller, such as one from the two working-day methods
        /// above, so the caller decides which days apply.
        /// </summary>
        Task<IEnumerable<PortfolioPositionVar>> GetVarInstrumentsAsync(IEnumerable<PortfolioPosition> rows, DateTime date, 
            WorkingDays workingDays, double alpha, int tVar, bool curRisk, bool lastKnownData);
        /// <summary>
        /// T must implement IVarPortfolioRow. Unless given, step is "D", sort is "TIME=D" and
        /// official is false.
        /// </summary>
        Task<IEnumerable<HistoryFullFieldsEx>> ArchiveHistoryAsync<T>(IVarPortfolio<T> portfolio, DateTime from, DateTime to,
            string step = "D",
            string sort = "TIME=D", bool official = false) where T : IVarPortfolioRow;
    }
}
