/*
 * Serves currency records from the cache and adds lookups by name, ISO number, id and date. Every
 * lookup reads through GetAll or FindItems/TryFindItems from the base. Lookups that could match
 * several dated records pass them to GetCurrencyOnDate, which picks the one valid on a date.
 * Loading mirrors the other caches: the repository is read by a condition string, and the updater
 * returns the full list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Efir.DataHub.Models.Models.Dictionary;
using Efir.DataHub.Models.Models.Info;
using RennoTra;
using RennoTra.Caches;
using RennoTra.LocalStorage;
using RennoTra.Log;
using RennoTra.Models;
using RennoTra.Providers;

namespace DataHubAdapter
{
	public class CurrenciesCache : BaseSqliteCache<CurrenciesFieldsEx>, ICurrenciesCache
	{
		private readonly ICurrenciesRepository _repository;
		private readonly IEfirMapper _mapper;
		private readonly Func<ICacheUpdater> _cacheUpdater;

		public CurrenciesCache(ICurrenciesRepository repository, IEfirMapper mapper, IAddInLogger logger, Func<ICurrenciesCacheUpdater> cacheUpdater) : base(cacheUpdater, mapper, logger)
		{
			_repository = repository;
			_mapper = mapper;
			_cacheUpdater = cacheUpdater;
		}

		public CacheType CacheType { get; } = CacheType.CurrenciesCache;

		public override IEnumerable<CacheIdField> IdFields => _idFields;

		#region Custom methods

		/// <summary>
		/// Exact name matches win over prefix matches, and prefix matching is only tried when no
		/// exact record exists. For example, "US  dollar" becomes "US dollar" after the whitespace
		/// collapse. A record named exactly that is preferred over "US dollar (old)", which matches
		/// only by prefix.
		/// </summary>
		public string GetCodeByName(string currencyName, DateTime? dt = null)
		{
			dt ??= DateTime.Today.ToUnspecified();
			currencyName = Regex.Replace(currencyName, @"\s+", " ", RegexOptions.Compiled);
			var currencies = GetAll().ToList();
			var exactCurrencies = currencies.Where(c => c.name_rus.EqualsInvariant(currencyName) || c.full_name_rus.EqualsInvariant(currencyName)).ToList();
			// Removing exact matches leaves only non-exact candidates for the prefix list.
			exactCurrencies.ForEach(c => currencies.Remove(c));
			var restrictedCurrencies = currencies.Where(currency => currency?.name_rus?.StartsWith(currencyName, StringComparison.InvariantCultureIgnoreCase) == true
				|| currency?.full_name_rus?.StartsWith(currencyName, StringComparison.InvariantCultureIgnoreCase) == true).ToList();
			var refCurrency = exactCurrencies.GetCurrencyOnDate(dt) ?? restrictedCurrencies.GetCurrencyOnDate(dt);
			return refCurrency?.code;
		}

		/// <summary>
		/// An isoCode of 810 returns "RUB" without a lookup. A null isoCode filters out every
		/// record, so GetCurrencyOnDate receives an empty sequence and returns null.
		/// </summary>
		public string GetCodeByIsoCode(short? isoCode, DateTime? dt = null)
		{
			if (isoCode == 810)
				return "RUB";
			var result = GetAll()
				.Where(v => isoCode.HasValue && (v.iso_number == isoCode))
				.GetCurrencyOnDate(dt);
			return result?.code;
		}

		/// <summary>
		/// An id of 211 returns "RUB" directly. Otherwise only the first record that FindItems
		/// returns for the "id" field is used.
		/// </summary>
		public string GetCodeById(int? id)
		{
			if (id == 211)
				return "RUB";
			var result = FindItems(new[] { new TypedId(id, "id") }).Item1
				.Values
				.FirstOrDefault();
			return result?.code;
		}

		/// <summary>
		/// Non-empty codes limit the search to those ids, and a failed TryFindItems yields nothing
		/// rather than throwing. Null or empty codes scan every cached record.
		/// </summary>
		public IEnumerable<CurrenciesFieldsEx> GetCurrenciesOnDate(TypedId[] codes = null, DateTime? date = null, bool addKKV = true)
		{
			var allCurrencies = codes.HasAny() ?
				(this.TryFindItems(codes, out var findResult) ? findResult.Item1.Values : Enumerable.Empty<CurrenciesFieldsEx>())
				:
				GetAll();
			// When addKKV is false, entries with not_okv set are excluded.
			return allCurrencies.Where(v => v.OnDate(date) && (addKKV || !v.not_okv));
		}

		#endregion

		private static readonly CacheIdField[] _idFields =
{
				new CacheIdField("id", true, false),
				new CacheIdField("fintoolid", true, false),
				new CacheIdField("code", false, false),
				new CacheIdField("iso_number", true, false),
				new CacheIdField("countryid", true, false, null, null, false, true),
		};

		protected override IEnumerable<CurrenciesFieldsEx> GetDataFromRepo(string condition)
		{
			return _repository.GetData(condition).MapTo<CurrenciesFieldsEx>(_mapper);
		}

		protected override async Task<IEnumerable<CurrenciesFieldsEx>> GetDataFromDhAsync(IEnumerable<TypedId> codes)
		{
			if (CacheState == CacheState.NoConnection)
				return new CurrenciesFieldsEx[] { };

			// The factory result is cast because the field keeps the general ICacheUpdater type.
			var result = await ((ICurrenciesCacheUpdater)_cacheUpdater()).SelectCurrenciesAsync().ValueOrThrow();
			return result.MapTo<CurrenciesFieldsEx>(_mapper);
		}
	}

	static class CurrenciesFieldsExt
	{
		/// <summary>
		/// Both bounds are inclusive, and a null bound is open. A null dt accepts every record. For
		/// example, dt 2015-06-01 matches beg 2015-01-01 with a null end, but not end 2014-12-31.
		/// </summary>
		public static bool OnDate(this CurrenciesWithKkvFields currency, DateTime? dt)
		{
			return dt == null
				|| ((dt >= currency.beg_date || currency.beg_date == null)
					&& (dt <= currency.end_date || currency.end_date == null));
		}

		/// <summary>
		/// A null dt is checked against today. If no record is valid then, the record with the
		/// latest end_date is returned. For example, with ends of 2010 and 2015 and dt in 2020, the
		/// 2015 record is chosen.
		/// </summary>
		public static CurrenciesWithKkvFields GetCurrencyOnDate(this IEnumerable<CurrenciesWithKkvFields> currencies, DateTime? dt)
		{
			if (!currencies.HasAny())
				return null;
			var result = currencies.FirstOrDefault(cur => cur.OnDate(dt ?? DateTime.Today.ToUnspecified()));
			var maxDate = currencies.Max(c => c.end_date);
			return result ?? currencies.FirstOrDefault(cur => cur.end_date == maxDate);
		}
	}
}
