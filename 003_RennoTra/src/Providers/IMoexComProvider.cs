/*
 * Declares asynchronous reads of risk parameters, dividend yields, derivatives, futures, options,
 * stocks and boards. It also has one synchronous member, ValidatePfiCode, which maps a code string
 * to a DerivativeType.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using DataHubAdapter;
using Efir.DataHub.Models;
using Efir.DataHub.Models.Models.Moex;
using Efir.DataHub.Models.Requests.V2.Moex;
using RennoTra.Caches;
using RennoTra.Models;

namespace RennoTra.Providers
{
    public interface IMoexComProvider
    {
        /// <summary>
        /// Each of the Ncc risk members takes an optional long fintoolId and an optional date, both
        /// null by default, rather than TypedId arrays.
        /// </summary>
        Task<IEnumerable<NccMarketRiskCurrencyFields>> GetNccMarketRiskCurrencyAsync(long? fintoolId = null, DateTime? date = null);
        Task<IEnumerable<NccMarketRiskFields>> GetNccMarketRiskFondAsync(long? fintoolId = null, DateTime? date = null);

        Task<IEnumerable<NccIndicativeRiskCurrencyFields>> GetNccIndicativeRiskCurrencyAsync(long? fintoolId = null, DateTime? date = null);
        Task<IEnumerable<NccIndicativeRiskFondFields>> GetNccIndicativeRiskFondAsync(long? fintoolId = null, DateTime? date = null);
        Task<IEnumerable<NccIndicativeRiskCurrencyFields>> GetNccIndicativeRiskFuturesAsync(long? fintoolId = null, DateTime? date = null);
        Task<IEnumerable<DividendYieldFieldsEx>> GetDividendYieldAsync(TypedId[] codes);
        /// <summary>
        /// derivativeType defaults to DerivativeType.All.
        /// </summary>
        Task<IEnumerable<DerivativesUderlyingAssetFields>> GetDerivativeBaseAssetsAsync(DateTime? dateFrom = null, DateTime? dateTo = null, DerivativeType derivativeType = DerivativeType.All);
        Task<IEnumerable<FuturesFieldsRetyped>> GetFuturesAsync(string filter);
        /// <summary>
        /// The futures and options lists share optional expiration bounds and a base asset string
        /// array. Options add a BaseAssetCategory that defaults to All.
        /// </summary>
        Task<IEnumerable<FuturesFieldsRetyped>> GetFuturesListAsync(DateTime? expirationDateMin = null, DateTime? expirationDateMax = null, string[] baseAssets = null);
        Task<IEnumerable<OptionsFieldsEx>> GetOptionsListAsync(DateTime? expirationDateMin = null, DateTime? expirationDateMax = null, BaseAssetCategory baseAssetCategory = BaseAssetCategory.All, string[] baseAssets = null);
        /// <summary>
        /// date is required, and moexPriceType defaults to MoexPriceType.Closes.
        /// </summary>
        Task<IEnumerable<PfiParamsResponseEx>> GetPfiParamsAsync(TypedId[] instrumentCodes, DateTime date, MoexPriceType moexPriceType = MoexPriceType.Closes);
        Task<IEnumerable<OptionValuesFieldsEx>> GetOptionValuesAsync(TypedId[] optionCodes, DateTime date);
        Task<IEnumerable<OptionsFieldsEx>> GetOptionParamsAsync(TypedId[] optionCodes, DateTime? calcDate = null);
        /// <summary>
        /// startDate and endDate are nullable but have no defaults, so callers must pass them,
        /// possibly as null.
        /// </summary>
        Task<IEnumerable<NccStatParamsFuturesFieldsEx>> GetNccStatParamsFuturesAsync(TypedId[] instrumentTypedIds, DateTime? startDate, DateTime? endDate);
        /// <summary>
        /// Every filter here and in GetStockBoardsAsync is positional with no default, so callers
        /// pass each one explicitly.
        /// </summary>
        Task<IEnumerable<StocksFieldsEx>> GetStocksAsync(TypedId[] instrumentTypedIds, TypedId[] primaryBoardIds, bool? isTraded, TypedId[] instrumentTypes, TypedId[] instrumentBoardGroupIds);
        Task<IEnumerable<StockBoardsFieldsEx>> GetStockBoardsAsync(TypedId[] instrumentTypedIds, bool? isPrimary, DateTime? listedFrom, DateTime? listedTo, bool? isTraded, TypedId[] currencyIds);
        Task<IEnumerable<BaseFuturesListFieldsEx>> GetBaseFuturesListAsync();
        /// <summary>
        /// This is the only synchronous member of the interface.
        /// </summary>
        DerivativeType ValidatePfiCode(string code);
    }
}
