/*
 * Extension helpers that the data providers share. Cached items are reduced to distinct primary
 * IDs and cut into batches of at most MAX_IDS_QTY, and each batch becomes one request through a
 * caller-supplied factory and query. Other helpers turn IDs into CounterpartyID values, check code
 * types against the adapter's supported list, attach error text to requested codes, and copy
 * rating code names onto aggregated rating results.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DataHubAdapter;
using Efir.DataHub.Models.Models.Rating;
using Efir.DataHub.Models.Requests.V2;
using RennoTra.Caches;
using RennoTra.Models;
using RennoTra.Models.Ratings;
using RennoTra.SystemEx;

namespace RennoTra.Providers
{
static class SolvencyProviderExt
{
    /// <summary>
    /// Distinct runs before batching, so a primary ID shared by several cached items is requested
    /// once. For example, 250 distinct IDs give batches of 100, 100 and 50.
    /// </summary>
    private const int MAX_IDS_QTY = 100;

    /// <summary>
    /// Разделить набор кэшированных бумаг по 100 бумаг
    /// </summary>
    public static IEnumerable<long[]> GetIdsBatches<T>(this IEnumerable<T> items) where T : ICacheItem =>
        items.Select(v => v.GetPrimaryId()).Distinct().PrepareBatch(MAX_IDS_QTY);

    /// <summary>
    /// Найденные в кэше коды запрашиваются партиями по 100 первичных идентификаторов, по 4 запроса
    /// параллельно; результат - ответы всех партий.
    /// </summary>
    public static Task<IEnumerable<TResponse>> MakeBatchQueryAsync<TCacheItem, TRequest, TResponse>(
        this (IDictionary<TypedId, TCacheItem> found, IDictionary<TypedId, FindResult> notFound) findResult,
        Func<long[], TRequest> createRequest,
        Func<TRequest, Task<TResponse>> query) where TCacheItem : ICacheItem =>
        findResult.found.Values.GetIdsBatches().Select(createRequest).FetchAsync(query);

    /// <summary>
    /// Numeric IDs are sent as their decimal text with the fixed type "FININSTID", whatever kind of
    /// code was first requested.
    /// </summary>
    public static IEnumerable<CounterpartyID> ToCounterparty(this IEnumerable<long> ids) =>
        ids.Select(id => new CounterpartyID
            { Value = id.ToString(), Type = "FININSTID" });

    /// <summary>
    /// This overload keeps each TypedId's own text and type unchanged.
    /// </summary>
    public static IEnumerable<CounterpartyID> ToCounterparty(this IEnumerable<TypedId> ids) =>
        ids.Select(id => new CounterpartyID
            { Value = id.Id, Type = id.Type });

    /// <summary>
    /// A code type that is missing from COUNTERPARTY_SUPPORTED_CODETYPES makes the ID unsupported.
    /// </summary>
    public static bool IsDHSupported(this TypedId id) =>
        DataHubAdapter.SolvencyApi.COUNTERPARTY_SUPPORTED_CODETYPES.Contains(id.Type);

    /// <summary>
    /// Runs two independent checks on the same item. If both match, the second assignment
    /// overwrites the first message. The item itself is returned so the call can be chained inside
    /// a Select.
    /// </summary>
    public static T UpdateUntyped<T>(this T item, HashSet<string> untyped, HashSet<TypedId> unsupported,
        CacheType cacheType) where T : IRequestedCode
    {
        // This applies only when no code type was given and the bare code is in the untyped set. A
        // typed request with the same code is left alone.
        if (item.RequestedType.IsNone() && untyped.Contains(item.RequestedCode))
            item.RequestedCodeError = "Не указан тип кода";

        // The message depends on cacheType, so the same unsupported code reads differently per
        // cache.
        if (unsupported.Contains(item.GetTypedId())) item.RequestedCodeError = FindResult.NotFound.GetErrorText(cacheType);

        return item;
    }

    public static async Task<IEnumerable<T>> FillRatingCodeFieldAsync<T>(
        this IEnumerable<T> result,
        RatingObjType ratingObjType,
        IRatingComProvider ratingComProvider)
        where T : RatingAggResult
    {
        var ratings = await ratingComProvider.GetRatingsAsync(ratingObjType, true);
        // Keys are cast to long? so they match the nullable RatingId used for lookup. Two ratings
        // with the same rating_id make ToDictionary throw.
        var ratingsDict = ratings.ToDictionary(r => (long?)r.rating_id, r => r.code_name);

        // A result whose RatingId has no matching rating gets the default value, null, as its
        // RatingCode.
        return result.ForEach(v => v.RatingCode = ratingsDict.GetValueOrDefault(v.RatingId));
    }
}
}
