/*
 * Returns risk group parameter values for requested instruments: ids go through the fintool cache,
 * each instrument's parameter set is read from a shared memory cache, and the uncached ones are
 * fetched from the remote API in batches of 100. The cache key combines instrument id, date,
 * frozen-dates flag, edition and cache-only flag. Failed fetches turn into an ERROR
 * pseudo-parameter that becomes an error value, and requested names that an error-free instrument
 * did not return are reported as not-found results.
 */
using DataHubAdapter;
using Efir.DataHub.Models.Models.Risk;
using Efir.DataHub.Models.Requests.V2.BridaZo;
using RennoTra.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace RennoTra.Providers
{
	public class FintoolsRiskGroupParamsProvider : IRiskGroupParamsProvider, IFintoolsRiskGroupParamsProvider
	{
		private readonly IBridaZoApi _bridaZoApi;
		private readonly IFinToolCache _fintoolCache;
		private readonly IMemoryCache _memoryCache;
		private const string ERROR_PARAM_NAME = "ERROR";
		/// <summary>
		/// Shared by all instances; it records the keys stored by GetRiskParamsAsync so that Clear
		/// can remove them, and it is also the lock object. Keys written by PutToCache are not
		/// recorded here.
		/// </summary>
		private static readonly HashSet<string> _cached = new HashSet<string>();

		public FintoolsRiskGroupParamsProvider(IBridaZoApi bridaZoApi, IFinToolCache fintoolCache, IMemoryCache memoryCache)
		{
			_bridaZoApi = bridaZoApi;
			_fintoolCache = fintoolCache;
			_memoryCache = memoryCache;
		}

		private static string CreateKey(long? fintoolId, DateTime date, bool useFrozenDates, string marketRiskEdition, bool useCacheOnly)
		{
			// An id of 42 yields a key like "42_<date>_True_<edition>_False"; the date is
			// formatted with the current culture, and a null id leaves the first segment empty.
			return string.Format("{0}_{1}_{2}_{3}_{4}", fintoolId, date, useFrozenDates, marketRiskEdition, useCacheOnly);
		}

		public Task<(IEnumerable<RiskGroupParamValueEx>, IEnumerable<TypedId>)> GetRiskParamsAsync(IEnumerable<TypedId> typedIds, DateTime date, IEnumerable<string> paramNames, bool useFrozenDates, string marketRiskEdition, bool useCacheOnly = false)
		{
			// Empty input returns an empty pair without touching either cache.
			if (typedIds.HasNothing())
			{
				return Task.FromResult((Enumerable.Empty<RiskGroupParamValueEx>(), Enumerable.Empty<TypedId>()));
			}

			var (found, notFound) = _fintoolCache.FindItems(typedIds);

			var idsMap = found.ToPrimaryIdDictionary();

			var namesHashset = paramNames?.ToHashSetInvariant();
			// Starts as a copy of the requested names; CreateValues removes each name it sees, and
			// the names left over become not-found results. If paramNames is null it starts empty,
			// so no not-found results are produced.
			var notFoundParams = namesHashset?.ToHashSetInvariant() ?? new HashSet<string>(StringComparer.InvariantCultureIgnoreCase);

			// The lock covers the cache read, the blocking fetch and the store, so concurrent
			// calls wait for each other.
			lock (_cached)
			{
				var data = idsMap.Keys.Select(v => (v, GetFromCache(v))).ToArray();
				var notCached = data.Where(v => v.Item2 == null).Select(v => v.Item1.Value);
				
				if (notCached.HasNothing())
				{
					// Every instrument was cached. Only values with no requested-code error, or
					// with an error containing "Дубль", are kept.
					return Task.FromResult((CreateValues(data).UpdateRequestedCodesDistinct(_fintoolCache, typedIds).ForEach(c => c.FintoolType = "Fintool").Where(r => r.RequestedCodeError == null || r.RequestedCodeError.ContainsInvariant("Дубль")), notFound.Keys.Cast<TypedId>()));
				}

				var list = Task.Run(async () => await GetAllSynchronously(notCached)).Result;
				
				// Only error-free sets are cached, so instruments that failed are fetched again on
				// the next call.
				list.Where(v => v.Error.IsNone()).ForEach(StoreInCache);

				var items = data.NoNulls(v => v.Item2).Concat(list.Select(para =>
				{
					// A failed instrument gets one ERROR parameter carrying its error text in
					// place of its parameters.
					var (fintoolId, p) = para.Error.Is()
						? (para.FintoolId, new[] { new FintoolsRiskGroupParamsFields{param_name = ERROR_PARAM_NAME, param = para.Error} })
						: (para.FintoolId, para.Params);
					return (new long?(fintoolId), p);
				}));

				return Task.FromResult((CreateValues(items)
					.UpdateRequestedCodesDistinct(_fintoolCache, found.Keys).ForEach(c => c.FintoolType = "Fintool").Where(r => r.RequestedCodeError == null || r.RequestedCodeError.ContainsInvariant("Дубль")), notFound.Keys.Cast<TypedId>()));
			}

			string CreateKey(long? id) => FintoolsRiskGroupParamsProvider.CreateKey(id, date, useFrozenDates, marketRiskEdition, useCacheOnly);
			
			IEnumerable<FintoolsRiskGroupParamsFields> GetFromCache(long? id) => (_memoryCache.GetItem(CreateKey(id)) as IQueryResult<IEnumerable<FintoolsRiskGroupParamsFields>>)?.Value;
			
			void StoreInCache(FintoolsRiskGroupParams para)
			{
				var key = CreateKey(para.FintoolId);
				_cached.Add(key);
				
				_memoryCache.Add(key, QueryResult.FromResult(para.Params, null));
			}

			IEnumerable<RiskGroupParamValueEx> CreateValues(IEnumerable<(long? fintoolId, IEnumerable<FintoolsRiskGroupParamsFields> fields)> source)
			{
				var values = source.SelectMany(v => GetValueAsync(idsMap, v.fintoolId.Value, v.fields)).ToList();
				// Only instruments with no ERROR parameter receive not-found entries.
				var withoutErrors = source.Where(r => !r.fields.Any(p => p.param_name.EqualsInvariant(ERROR_PARAM_NAME))).Select(r => r.fintoolId).Distinct();

				return values.Where(v =>
				{
					// This removal runs while the Concat is enumerated, before
					// CreateNotFoundResults reads the set. For example, with {A, B} requested and
					// only A returned, B stays, and each error-free instrument gets a not-found B.
					notFoundParams.Remove(v.Name);
					return namesHashset == null || namesHashset.Contains(v.Name) || v.Error.Is();
				}).Concat(CreateNotFoundResults(idsMap, withoutErrors, notFoundParams));
			}

			async Task<IEnumerable<FintoolsRiskGroupParams>> GetAllSynchronously(IEnumerable<long> ids)
			{
				// Ids are de-duplicated before batching.
				return await GetLargeData(ids.Distinct().ToArray(),
					(batch) =>
						new SelectRiskParamCacheRequest { FintoolIdList = batch, Date = date, UseCacheOnly = useCacheOnly, UseFrozenDates = useFrozenDates, Edition = marketRiskEdition },
					new CancellationController());
			}
		}

		/// <summary>
		/// Drops every parameter set this provider put into the memory cache.
		/// </summary>
		public void Clear()
		{
			lock (_cached)
			{
				foreach (var key in _cached)
					_memoryCache.Remove(key);
				_cached.Clear();
			}
		}

		/// <summary>
		/// Loads the parameters in batches of 100 instruments; a failed batch fails the whole load.
		/// </summary>
		private async Task<IEnumerable<FintoolsRiskGroupParams>> GetLargeData(long[] ids, Func<long[], SelectRiskParamCacheRequest> createRequest, CancellationController controller)
			=> await ids.PrepareBatch(100, createRequest).FetchAsync(_bridaZoApi.GetRiskParamsAsync).ValueOrThrow();

		/// <summary>
		/// A zero id is ignored. The key is built with useCacheOnly set to true, so only calls made
		/// with useCacheOnly true find these values.
		/// </summary>
		public void PutToCache(long fintoolId, string code, DateTime date, bool useFrozenDates, string edition, IEnumerable<RiskGroupParamValue> values)
		{
			if (fintoolId != 0)
			{
				var fields = values.Select(v => new FintoolsRiskGroupParamsFields
					{param_name = v.Name, param = v.Value}).ToArray();

				var result = QueryResult.FromResult(fields, null);

				var key = CreateKey(fintoolId, date, useFrozenDates, edition, true);

				_memoryCache.Add(key, result);
			}
		}

		/// <summary>
		/// For the ERROR parameter, Value is null and Error holds the parameter's text.
		/// </summary>
		IEnumerable<RiskGroupParamValueEx> GetValueAsync(IDictionary<long?, (TypedId id, SelectFintoolCacheFieldsEx fintool)> idsMap, long fintoolId, IEnumerable<FintoolsRiskGroupParamsFields> fields)
		{
			return fields.Select(p =>
			{
				return new RiskGroupParamValueEx
				{
					FintoolId = fintoolId,
					Id = idsMap.GetValueOrDefault(fintoolId).id,
					Name = p.param_name,
					Value = p.param_name.EqualsInvariant(ERROR_PARAM_NAME) ? (object)null : p.param,
					Error = p.param_name.EqualsInvariant(ERROR_PARAM_NAME) ? p.param.ToString() : null,
				};
			});
		}
		
		/// <summary>
		/// Emits one error value for each pair of instrument and leftover name; a null instrument
		/// id becomes FintoolId 0.
		/// </summary>
		IEnumerable<RiskGroupParamValueEx> CreateNotFoundResults(IDictionary<long?, (TypedId id, SelectFintoolCacheFieldsEx fintool)> idsMap, IEnumerable<long?> failed, HashSet<string> notFoundParams)
		{
			var data = failed.SelectMany(fintoolId =>
			{
				return notFoundParams.Select(param =>
				{
					return new RiskGroupParamValueEx
					{
						Id = idsMap.GetValueOrDefault(fintoolId).id,
						FintoolId = fintoolId ?? 0,
						Name = param,
						Error = param.GetIncorrectParamErrorMessage(),
					};
				});
			});

			return data;
		}
	}
}
