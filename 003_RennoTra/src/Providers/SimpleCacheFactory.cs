/*
 * Builds VeryLightCache instances from sequences of reference and lookup records through extension
 * methods, each of which only supplies the field names to go with its record type. All of them
 * route through one private helper, so every call, whether named Create or Get, constructs a new
 * cache from the given sequence; nothing is stored here.
 */
using RennoTra.Caches;
using RennoTra.Models;
using Efir.DataHub.Models.Models.CorporateAction;
using Efir.DataHub.Models.Models.Dictionary;
using Efir.DataHub.Models.Models.Dfa;
using Efir.DataHub.Models.Models.Forecast;
using Efir.DataHub.Models.Models.Info;
using System.Collections.Generic;
using RennoTra.Models.UI;

namespace RennoTra.Providers
{
	public static class SimpleCacheFactory
	{
		/// <summary>
		/// Forwards the sequence and the field names unchanged; params lets each caller pass a list
		/// of any length, in the order written.
		/// </summary>
		private static VeryLightCache<T> CreateCacheBy<T>(this IEnumerable<T> data, params string[] idFields)
		{
			return new VeryLightCache<T>(data, idFields);
		}

		public static VeryLightCache<ITreeRecord> CreateExchangeTreeCache(this IEnumerable<ExchangeTreeFieldsEx> data)
		{
			// The explicit type argument turns the sequence into IEnumerable<ITreeRecord> through
			// interface covariance, so exchange, type and board trees all yield the same cache
			// type.
			return CreateCacheBy<ITreeRecord>(data, "id", "fullname_rus", "fullname_eng");
		}

		/// <summary>
		/// Fully qualified because both the Info and Dfa namespaces are imported and each declares
		/// a ListOrgRolesFields type.
		/// </summary>
		public static VeryLightCache<Efir.DataHub.Models.Models.Info.ListOrgRolesFields> CreateOrgRolesCache(this IEnumerable<Efir.DataHub.Models.Models.Info.ListOrgRolesFields> data)
		{
			return CreateCacheBy(data, "code", "id", "shortname_rus", "shortname_eng");
		}

		public static VeryLightCache<Efir.DataHub.Models.Models.Dfa.ListOrgRolesFields> CreateDfaRolesCache(this IEnumerable<Efir.DataHub.Models.Models.Dfa.ListOrgRolesFields> data)
		{
			// Field names here are PascalCase while the Info roles above use lowercase with
			// underscores, so each list is spelled for its own record type.
			return CreateCacheBy(data, "Id", "Code", "ShortNameRus", "ShortNameEng");
		}

		public static VeryLightCache<ListRatingsFieldsEx> CreateRatingsCache(this IEnumerable<ListRatingsFieldsEx> data)
		{
			return CreateCacheBy(data, "id", "code_name");
		}

		public static VeryLightCache<ITreeRecord> CreateTypeTreeCache(this IEnumerable<TypeTreeFieldsEx> data)
		{
			return CreateCacheBy<ITreeRecord>(data, "id", "fullname_rus");
		}

		public static VeryLightCache<ITreeRecord> CreateMoexBoardsCache(this IEnumerable<MoexBoardTreeRecord> data)
		{
			return CreateCacheBy<ITreeRecord>(data, "Id", "Name", "BoardId");
		}

		public static VeryLightCache<ActionFieldValue> CreateCorpActionsMsgTypesCache(this IEnumerable<ActionFieldValue> data)
		{
			return CreateCacheBy(data, "Value", "DescriptionRus");
		}

		public static VeryLightCache<BaseFuturesListFieldsEx> GetBaseFuturesCache(this IEnumerable<BaseFuturesListFieldsEx> data)
		{
			return CreateCacheBy(data, "bcontract_fintool", "bcontract_code", "bcontract_ticker");
		}
		public static VeryLightCache<MarketMakersFields> GetMarketMakersCache(this IEnumerable<MarketMakersFields> data)
		{
			return CreateCacheBy(data, "id", "name_rus");
		}
		public static VeryLightCache<ForecastSecuritiesFieldsEx> GetForecastSecuritiesCache(this IEnumerable<ForecastSecuritiesFieldsEx> data)
		{
			return CreateCacheBy(data, "fintoolid", "isin", "exchange_code", "name");
		}
		public static VeryLightCache<FintoolTypeCategoryFields> CreateFintoolCategoriesCache(this IEnumerable<FintoolTypeCategoryFields> data)
		{
			return CreateCacheBy(data, "id", "shortname_rus");
		}
		public static VeryLightCache<EmitentTypeCategoryFields> CreateCompaniesCategoriesCache(this IEnumerable<EmitentTypeCategoryFields> data)
		{
			return CreateCacheBy(data, "id", "shortname_rus");
		}
		public static VeryLightCache<ClassificationCodes> CreateClassificatorsCache(this IEnumerable<ClassificationCodes> data)
		{
			return CreateCacheBy(data, "ClassificatorId", "ClassificatorName");
		}
	}
}
