/*
 * Declares asynchronous forecast queries for analysts, emitents, market makers, price consensus,
 * securities and target prices, each returning rows wrapped in IQueryResult.
 */
using Efir.DataHub.Models.Models.Forecast;
using RennoTra.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace DataHubAdapter
{
	public interface IForecastApi
    {
		Task<IQueryResult<IEnumerable<AnalystsFields>>> AnalystsAsync();

		Task<IQueryResult<IEnumerable<EmitentsFields>>> EmitentsAsync();

		Task<IQueryResult<IEnumerable<MarketMakersFields>>> MarketMakersAsync();

		Task<IQueryResult<IEnumerable<PriceConsensusFields>>> PriceConsensusAsync();

		Task<IQueryResult<IEnumerable<SecuritiesFields>>> SecuritiesAsync();

		/// <summary>
		/// Target prices need fintool ids; marketMakerIds may be omitted and then defaults to null.
		/// </summary>
		Task<IQueryResult<IEnumerable<TargetPricesFieldsEx>>> TargetPricesAsync(IEnumerable<long> fintoolIds, IEnumerable<int> marketMakerIds = null);
	}
}
