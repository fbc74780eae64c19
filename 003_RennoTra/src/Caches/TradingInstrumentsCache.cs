/*
 * Caches trading instrument records on top of BaseSqliteCache and resolves typed identifiers to
 * them. Requested ids get their types filled in, FindAllItems looks them up, and each match
 * expands to its Item2 entry plus any Item3 entries, grouped by the requested TypedId. Results are
 * then split: Id_iss and SecId requests yield numeric Id_iss values, and other types return the
 * requested id string. Local reads go through the repository, and missing data is fetched in
 * filtered, paged requests through the updater factory.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using DataHubAdapter;

using RennoTra.LocalStorage;
using RennoTra.Models;
using RennoTra.Log;

namespace RennoTra.Caches;

public class TradingInstrumentsCache : BaseSqliteCache<InstrumentsFieldsEx>, ITradingInstrumentsCache
{
    public CacheType CacheType => CacheType.TradingInstruments;

    /// <summary>
    /// Identifier fields the cache searches by. Id_iss and fintoolId are flagged as main, and three
    /// of the fields carry validators.
    /// </summary>
    private static readonly CacheIdField[] _idFields =
    [
        new("Id_iss", isMain: true, validator: new IdValidator(), genericToDbJsonName: "id"),
        new("fintoolId", isMain: true, validator: new IdValidator()),
        new("IsinCode", validator: new IsinValidator(), genericToDbJsonName: "isin"),
        new("SecId", genericToDbJsonName: "seccode"),
        new("RegCode", genericToDbJsonName: "reg_code"),
        new("NrdCode", genericToDbJsonName: "nrd_code"),
    ];

    public override IEnumerable<CacheIdField> IdFields => _idFields;

    /// <summary>
    /// Matches for these id types are returned as Id_iss numbers. The comparison ignores case, so
    /// "secid" also matches.
    /// </summary>
    private static readonly HashSet<string> _typesToIdIss = new([nameof(InstrumentsFieldsEx.Id_iss), nameof(InstrumentsFieldsEx.SecId)], StringComparer.InvariantCultureIgnoreCase);


    private readonly ITradingInstrumentsRepository _tradingInstrumentsRepository;
    /// <summary>
    /// Kept as a factory and invoked on each fetch. The constructor only accepts the
    /// trading-instruments updater, so the cast in GetDataFromDhAsync holds.
    /// </summary>
    private readonly Func<ICacheUpdater> _cacheUpdater;

    public TradingInstrumentsCache(ITradingInstrumentsRepository tradingInstrumentsRepository, IEfirMapper mapper, IAddInLogger logger, Func<ITradingInstrumentsCacheUpdater> cacheUpdater) : base(cacheUpdater, mapper, logger)
    {
        _tradingInstrumentsRepository = tradingInstrumentsRepository;
        _cacheUpdater = cacheUpdater;
    }

    protected override IEnumerable<InstrumentsFieldsEx> GetDataFromRepo(string condition) => _tradingInstrumentsRepository.GetData(condition);

    public (long[] issIds, string[] oid, (ILookup<TypedId, InstrumentsFieldsEx> entity, IDictionary<TypedId, FindResult> errors)) GetIssIdsAndOtherIds(TypedId[] instrumentTypedIds)
    {
        var itemsToSearch = this.FillIdsTypes(instrumentTypedIds);
        var (other, notFound) = FindAllItems(itemsToSearch);

        // Within each requested id, duplicate issues sharing an Id_iss collapse to one. Item3 may
        // be null, in which case only Item2 is used.
        var dict = other.SelectMany(g => g.SelectMany(x => (x.Item3 ?? []).Append(x.Item2))
                                          .DistinctBy(x => x.Id_iss)
                                          .Select(issue => (g.Key, issue)))
            .ToLookup(x => x.Key, x => x.issue);

        var issQuery = dict.Where(r => _typesToIdIss.Contains(r.Key.Type)).ToArray();
        var otherQuery = dict.Where(r => !_typesToIdIss.Contains(r.Key.Type)).ToArray();

        // Iss-type keys contribute the Id_iss of every matched issue. Other keys contribute their
        // requested id string once, however many issues matched.
        return (
                    [.. issQuery.SelectMany(g => g.Select(r => r.Id_iss))],
                    [.. otherQuery.Select(r => r.Key.Id)],
                    (dict, notFound)
                );

    }

    public (long[] issIds, (string, string)[] oidsAndTradeSiteCodes, (ILookup<TypedId, InstrumentsFieldsEx> entity, IDictionary<TypedId, FindResult> errors)) GetIssIdsAndOtherIdsWithTradeSites(TypedId[] instrumentTypedIds, string[] tradeSites)
    {
        var hasTradeSites = tradeSites.HasAny();

        // Trade sites pair with ids by position, so a non-empty array must be the same length as
        // the ids.
        if (hasTradeSites && instrumentTypedIds.Length != tradeSites.Length)
            throw new ArgumentException("Размер tradeSites должен совпадать с количеством идентификаторов инструментов");

        var itemsToSearch = this.FillIdsTypes(instrumentTypedIds);

        // Each searched id maps to the trade site at the same index. With no trade sites, every
        // value is null.
        var tradeSiteByCode = itemsToSearch
            .Select((id, i) => (id, hasTradeSites ? tradeSites[i] : null))
            .ToDistinctDictionary(key => key.id, value => value.Item2);

        var (others, notFound) = FindAllItems(itemsToSearch);



        var other = others.Select(g =>
        {
            var issues = g.SelectMany(x => (x.Item3 ?? []).Append(x.Item2));

            var tradeSite = tradeSiteByCode.GetValueOrDefault(g.Key);

            // Without a trade site, the first issue flagged is_main is taken. If there is none,
            // NoNulls drops the key, and it is not reported in notFound.
            if (tradeSite == null)
            {
                var mainIssue = issues.FirstOrDefault(r => r.is_main);

                return (g.Key, mainIssue);
            }

            // A trade site matches on either trade_site or board, and the first match wins.
            var issue = issues.FirstOrDefault(r => r.trade_site == tradeSite || r.board == tradeSite);

            if (issue == null)
            {
                // This goes into the same notFound dictionary that is returned to the caller
                // alongside the FindAllItems misses.
                notFound.Add(g.Key, FindResult.TradeSiteNotFound);

                return (g.Key, (InstrumentsFieldsEx?)null);
            }

            return (g.Key, issue);

        }).NoNulls(r => r.Item2).ToLookup(x => x.Item1, x => x.Item2);

        var issQuery = other.Where(r => _typesToIdIss.Contains(r.Key.Type)).ToArray();
        var otherQuery = other.Where(r => !_typesToIdIss.Contains(r.Key.Type)).ToArray();

        return (
                    [.. issQuery.SelectMany(g => g.Select(r => r.Id_iss))],
                    [.. otherQuery.Select(r => (r.Key.Id, tradeSiteByCode.GetValueOrDefault(r.Key)))],
                    (other, notFound)
                );
    }

    protected override async Task<IEnumerable<InstrumentsFieldsEx>> GetDataFromDhAsync(IEnumerable<TypedId> codes)
    {
        // The ids are split into filter sets, with 25000 as the size argument, and requests with
        // empty filters are dropped.
        var requests = CacheFilterExt.GetFilterSetAjusted(IdFields, codes, 25000)
                            .Select(v => new TradingInstrumentsRequest { filter = v }).Where(v => v.filter.Is());

        // No usable filter means no call to the updater.
        if (!requests.Any())
            return [];

        // Fetches every page for each request. ValueOrThrow is tagged with this method's name.
        return await AllPagesFetcher.FetchAsync(requests, ((ITradingInstrumentsCacheUpdater)_cacheUpdater()).SelectTradingInstrumentsAsync).ValueOrThrow(nameof(GetDataFromDhAsync));
    }
}
