/*
 * Turns an IVarPortfolio into a list by calling Item for each index from 0 to Count−1 in order; a
 * null portfolio yields an empty list instead of an exception.
 */
using System.Collections.Generic;
using System.Linq;

namespace RennoTra.Models
{
    /// <summary>
    /// Расширения для вариепортфелей
    /// </summary>
    public static class IVarPortfolioExt
    {
        public static IList<T> ToList<T>(this IVarPortfolio<T> portfolio)
            where T : IVarPortfolioRow
        {
            return portfolio == null ? new List<T>() : Enumerable.Range(0, portfolio.Count).Select(i => portfolio.Item(i)).ToList();
        }
    }
}
