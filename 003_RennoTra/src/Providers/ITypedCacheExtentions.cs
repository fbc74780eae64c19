/*
 * Extension helpers over typed caches. One helper turns requested codes into distinct primary ids.
 * Three overloads wrap a cache's own TryFindItems so that a miss also produces an empty result
 * sequence, which is passed through UpdateRequestedCodesDistinct with the cache, the requested ids
 * and the find result.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using DataHubAdapter;
using RennoTra.Models;
using RennoTra.Caches;

namespace RennoTra.Providers
{
	public static class ITypedCacheExtentions
	{
		/// <summary>
		/// Only the found items in Item1 count, so codes that were not found add nothing. If codes
		/// A and B both resolve to items with primary id 7, the result is {7}.
		/// </summary>
		public static IEnumerable<long> GetPrimaryIds<T>(this ITypedCache<T> cache,
			IEnumerable<TypedId> codes) where T : class, ICacheItem
				=> cache.FindItems(codes).Item1.Values
					.Select(v => v.GetPrimaryId())
					.Distinct();


		/// <summary>
		/// On success emptyData stays null. On a miss, findResult still holds what the cache
		/// returned and is used to build emptyData.
		/// </summary>
		public static bool TryFindItems<T>(this IFinToolCache cache,
			IEnumerable<TypedId> typedIds,
			out (IDictionary<TypedId, SelectFintoolCacheFieldsEx> cacheItems, 
				IDictionary<TypedId, FindResult> findResult) findResult,
			out IEnumerable<T> emptyData) where T : class, IRequestedCode, new()
		{
			emptyData = null;
			if (cache.TryFindItems(typedIds, out findResult))
				return true;

			emptyData = Enumerable.Empty<T>()
				.UpdateRequestedCodesDistinct(cache, typedIds, findResult);

			return false;
		}


		/// <summary>
		/// Same pattern as the fintool overload, for company items.
		/// </summary>
		public static bool TryFindItems<T>(this ICompaniesCache cache,
			IEnumerable<TypedId> typedIds,
			out (IDictionary<TypedId, EmitentsCacheFieldsEx> cacheItems, 
				IDictionary<TypedId, FindResult> findResult) findResult,
			out IEnumerable<T> emptyData) where T : class, IRequestedCode, new()
		{
			emptyData = null;
			if (cache.TryFindItems(typedIds, out findResult))
				return true;

			emptyData = Enumerable.Empty<T>()
				.UpdateRequestedCodesDistinct(cache, typedIds, findResult);

			return false;
		}


		/// <summary>
		/// Same pattern again, for DFA instrument items.
		/// </summary>
		public static bool TryFindItems<T>(this IDfaInstrumentsCache cache,
			IEnumerable<TypedId> typedIds,
			out (IDictionary<TypedId, DfaCommonDataFieldsEx> cacheItems,
				IDictionary<TypedId, FindResult> findResult) findResult,
			out IEnumerable<T> emptyData) where T : class, IRequestedCode, new()
		{
			emptyData = null;
			if (cache.TryFindItems(typedIds, out findResult))
				return true;

			emptyData = Enumerable.Empty<T>()
				.UpdateRequestedCodesDistinct(cache, typedIds, findResult);

			return false;
		}
	}
}
