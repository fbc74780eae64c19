/*
 * Declares async index lookups: the indexes containing a security, index lists with or without
 * filters, index constituents, and risk-free values for a date and curve code.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using RennoTra.Models;
using Efir.DataHub.Models.Models.Indicator;

namespace RennoTra.Providers
{
    public interface IIndicatorComProvider
    {
        Task<IEnumerable<ConstituentFieldsEx>> GetIndexesBySecurity(TypedId id, DateTime? dateFrom, DateTime? dateTo, bool isActive);
        Task<IEnumerable<ListFields>> GetIndexesAsync();
        /// <summary>
        /// This overload narrows the list with an array of FilterItem; the parameterless overload
        /// above takes no filter.
        /// </summary>
        Task<IEnumerable<ListFields>> GetIndexesAsync(FilterItem[] filterItems);
        /// <summary>
        /// isActive defaults to true here, while GetIndexesBySecurity requires it to be passed.
        /// </summary>
        Task<IEnumerable<ConstituentFieldsCommandEx>> GetIndexConstituentsAsync(TypedId[] ids, DateTime? dateFrom, DateTime? dateTo, bool isActive = true);
        /// <summary>
        /// Defaults are numDecimals 4 and dateType AvailableReported; only the date and curveCode
        /// must be given.
        /// </summary>
        Task<IEnumerable<RiskFreeFields>> GetRiskFreeAsync(DateTime date, string curveCode, int numDecimals = 4, RiskDateType dateType = RiskDateType.AvailableReported);
    }
}
