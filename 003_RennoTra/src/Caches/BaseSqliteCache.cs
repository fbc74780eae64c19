/*
 * Caches items of type T and finds them by several typed codes. It keeps an index from each code
 * to a main primary id plus any other primary ids that share that code, and a store of items keyed
 * by primary id. FindItems and FindAllItems clean the requested codes, load the index on first
 * use, wait for any remote fetch already running for those codes, and then answer from memory.
 * Codes still unresolved go to GetItems, which loads repository rows in batches by primary id and,
 * when the cache state requires it, asks GetDataFromDhAsync for the rest. CacheState decides
 * whether the local repository is read directly.
 */
using RennoTra.Log;
using RennoTra.Models;
using RennoTra.Providers;
using RennoTra.SystemEx;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace RennoTra.Caches
{
    /// <summary>
    /// Subclasses supply IdFields, GetDataFromRepo (which takes a filter condition string, or null
    /// for no filter) and GetDataFromDhAsync; the rest of the lookup, indexing and waiting logic
    /// lives here.
    /// </summary>
    public abstract class BaseSqliteCache<T> where T : ICacheItem
    {
        /// <summary>
        /// The first field is the primary id field used in repository filters. LoadPrimaryIds pairs
        /// field i with column i of each key row, so this order must match the column order of
        /// GetKeyValues.
        /// </summary>
        public abstract IEnumerable<CacheIdField> IdFields { get; }
        /// <summary>
        /// Milliseconds between polls in WaitQueuedAsync while another caller's remote fetch for
        /// the same codes is still running.
        /// </summary>
        public int WaitDelay { get; set; } = 10;
        public DateTime? CacheSaveDate { get; set; } = DateTime.Today.ToUnspecified();

        /// <summary>
        /// Maps a typed code to (main primary id, other primary ids with the same code). For
        /// example, items 5 and 9 that share a code give (5, {9}), or (9, {5}) if the sort puts 9
        /// first. A missing key read through GetValueOrDefault yields id 0 and a null set, which
        /// callers treat as unresolved.
        /// </summary>
        private readonly ConcurrentDictionary<TypedId, (long id, HashSet<long> ids)> _primaryIds = new(new TypedIdComparer());
        /// <summary>
        /// Items keyed by primary id. TryAdd in AddPrimaryIds keeps the first instance stored for
        /// an id.
        /// </summary>
        private readonly ConcurrentDictionary<long, T> _cache = new();
        /// <summary>
        /// The running remote fetch for each code. Concurrent FindAllItems calls wait on it in
        /// WaitQueuedAsync instead of fetching again. IsTaskRunning removes an entry once its task
        /// has completed.
        /// </summary>
        private readonly ConcurrentDictionary<TypedId, Task> _codesTasks = new(new TypedIdComparer());

        /// <summary>
        /// Codes confirmed missing; FindAllItems skips them when deciding what to fetch. Every
        /// access locks on the set itself because HashSet is not thread-safe.
        /// </summary>
        private readonly HashSet<TypedId> _notFound = new(new TypedIdComparer());
        /// <summary>
        /// Codes already sent to GetDataFromDhAsync. Once a code is here, GetPrimaryKeys and
        /// GetFromMemoryCache consult the index even when the state is not LocalStorage.
        /// </summary>
        private readonly HashSet<TypedId> _askedFromDh = new(new TypedIdComparer());
        private Dictionary<string, byte>? _keysIndexes;
        private readonly IAddInLogger _logger;
        private readonly Func<ICacheUpdater>? _cacheUpdater;
        private readonly IEfirMapper _mapper;
        /// <summary>
        /// Created lazily so that the abstract IdFields is read on first use, not inside the base
        /// constructor. It holds only the fields that have a validator, keyed by field name.
        /// </summary>
        private readonly Lazy<Dictionary<string, ICodeValidator>> _validators;
        private CacheState _cacheState;

        public BaseSqliteCache(Func<ICacheUpdater>? cacheUpdater, IEfirMapper mapper, IAddInLogger logger)
        {
            _cacheUpdater = cacheUpdater;
            _mapper = mapper;
            _logger = logger;
            // With a null updater, or an empty repository, the state keeps its default value.
            if (cacheUpdater?.Invoke().HasDataInRepo() == true)
            {
                CacheState = CacheState.LocalStorage;
            }

            _validators = new(() => IdFields.NoNulls(v => v.Validator).ToDictionaryInvariant(v => v.Name, v => v.Validator!));
        }

        protected IEfirMapper Mapper => _mapper;

        public CacheState CacheState
        {
            get
            {
                // The getter drops LocalStorage to NotCached once the updater reports an empty
                // repository. The change sticks until the setter is used. Private methods read
                // _cacheState directly and skip this check.
                if (_cacheState == CacheState.LocalStorage && _cacheUpdater?.Invoke().HasDataInRepo() == false)
                {
                    _cacheState = CacheState.NotCached;
                }

                return _cacheState;
            }
            set => _cacheState = value;
        }

        protected Func<IEnumerable<T>, List<T>>? SortIssues { get; set; }
        protected Func<IEnumerable<object[]>, List<object[]>>? SortKeyItems { get; set; }
        protected abstract IEnumerable<T> GetDataFromRepo(string? condition);

        protected virtual IEnumerable<object[]> GetKeyValues()
        {
            // Requires a non-null updater, as do GetAll outside LocalStorage, StartUpdate,
            // LoadPrimaryIds and GetItems.
            return _cacheUpdater!.Invoke().GetKeyValues();
        }

        protected abstract Task<IEnumerable<T>> GetDataFromDhAsync(IEnumerable<TypedId> codes);

        public string PrimaryIdField => IdFields.First().Name;

        public void Clear()
        {
            // The index is rebuilt on the next FindAllItems call, because an empty _primaryIds
            // triggers LoadPrimaryIds.
            _cache.Clear();
            lock (_notFound)
            {
                _notFound.Clear();
            }
            _primaryIds.Clear();
            lock (_askedFromDh)
            {
                _askedFromDh.Clear();
            }
            _codesTasks.Clear();
        }

        /// <summary>
        /// Найдет в кеше первый попавшийся инструмент, для каждого переданного <paramref name="codes"/>.
        /// <para> Если у кода из <paramref name="codes"/> не указан тип, то ищет среди найденных по id.</para>
        /// <para> Если по коду не будет ничего найдено, то вернет код без объекта. </para>
        /// </summary>
        public IEnumerable<(TypedId CacheField, T Entity)> FillTypes(IEnumerable<TypedId> codes)
        {
            (IDictionary<TypedId, T> found, _) = FindItems(codes);
            // Fallback map keyed by bare id, case-insensitively, with one entry per id. It lets an
            // untyped request match the typed key that FindItems returns.
            var idsMap = found.ToDistinctDictionary(v => v.Key.Id, v => v, StringComparer.InvariantCultureIgnoreCase);
            return codes.Select(code =>
            {
                if (found.TryGetValue(code, out T? item))
                {
                    return (code, item);
                }

                // Typed codes and empty ids get no fallback. For example, untyped "abc" can match
                // a found key ("ABC", some type), but a typed code that missed stays unmatched.
                if (code.Type.Is() || code.Id.IsNone())
                {
                    return (code, default(T)!);
                }

                if (!idsMap.TryGetValue(code.Id, out var codeObj))
                {
                    return (code, default(T)!);
                }

                // Returns the typed key that matched, not the requested code.
                return (codeObj.Key, codeObj.Value);
            })
                .ToArray();
        }

        public IEnumerable<T> GetAll()
        {
            // In LocalStorage the repository is read in full. Otherwise the updater's data is
            // mapped to T.
            var data = CacheState == CacheState.LocalStorage
                    ? GetDataFromRepo(null)
                    : _cacheUpdater!.Invoke().GetAll().MapTo<T>(_mapper);
            // Without SortIssues the result is null, so the unsorted data is returned.
            var sorted = SortIssues?.Invoke(data);
            return sorted ?? data;
        }

        public bool TryGetByFilter(IEnumerable<FilterItem>? filterItems, out IEnumerable<T>? data)
        {
            // The repository is always queried and data is always set. The return value only says
            // whether that data reflects local storage.
            data = GetDataFromRepo(filterItems.CreateAndFilter<T>());
            return CacheState == CacheState.LocalStorage;
        }

        public bool TryGetByFilter(FilterExpr? filterExpr, out IEnumerable<T>? data)
        {
            data = GetDataFromRepo(filterExpr?.CreateFilter<T>());
            return CacheState == CacheState.LocalStorage;
        }

        public void StartUpdate()
        {
            _cacheUpdater!.Invoke().StartUpdateTimer();
        }

        public (IDictionary<TypedId, T> found, IDictionary<TypedId, FindResult> notFound) FindItems(IEnumerable<TypedId> codes)
        {
            var cleaned = CleanCodes(codes);
            if (cleaned.HasNothing())
            {
                return (new Dictionary<TypedId, T>(new TypedIdComparer()),
                        new Dictionary<TypedId, FindResult>(new TypedIdComparer()));
            }

            var (result, notFound) = FindAllItems(cleaned);
            // Records each cleaned code's position so that the groups come out in request order.
            // ToDistinctDictionary then keeps one entry per CacheField of each group's first
            // match.
            var codesOrder = cleaned.Select((v, i) => (v, i)).ToDictionary(v => v.v, v => v.i, new TypedIdComparer());

            return (result.OrderBy(v => codesOrder.GetValueOrDefault(v.Key))
                        .ToDistinctDictionary(v => v.First().Item1, v => v.First().Item2),
                    notFound);
        }

        public (ILookup<TypedId, (TypedId CacheField, T Entity, IEnumerable<T> Stack)> found, IDictionary<TypedId, FindResult> notFound) FindAllItems(IEnumerable<TypedId> codes)
        {
            var cleaned = CleanCodes(codes);
            if (cleaned.HasNothing())
            {
                return (Enumerable.Empty<(TypedId, T, IEnumerable<T>)>().ToLookup(v => v.Item1),
                        new Dictionary<TypedId, FindResult>());
            }

            // Locking on _cache makes concurrent first calls load the index only once.
            lock (_cache)
            {
                if (_primaryIds.Count == 0)
                {
                    LoadPrimaryIds();
                }
            }

            // Blocks until remote fetches that other calls started for any of these codes have
            // finished, so that their items are in memory.
            _ = Task.Run(async () => await WaitQueuedAsync(cleaned)).Result;
            var foundCacheItems = GetFromMemoryCache(cleaned);

            // Codes with no item in memory that are not already known to be missing. Each code
            // appears once.
            var notCachedInMemory = foundCacheItems.Where(v => v.Item == null && !IsKnownNotFound(v.Code))
                                                  .Distinct(v => v.Code)
                                                  .ToArray();
            // Fast path: every code was resolved from memory or is known missing.
            // GetFromMemoryCache returns at least one row per code, so Any is true whenever codes
            // were given.
            if (foundCacheItems.Any() && notCachedInMemory.Length == 0)
            {
                var found1 = foundCacheItems.Where(v => v.Item != null)
                                            .ToLookup(v => v.Code, v => (v.TestItem, v.Item, v.Items));
                // ValidateIds pairs each code with a result, and a zero result counts as valid.
                // Found codes with a nonzero result are still reported in notFound.
                var validatedFound = IdFields.ValidateIds(found1.SelectMany(r => r).Distinct(r => r.Item1));
                var validatedNotFound = IdFields.ValidateIds(foundCacheItems.Where(v => v.Item == null).Select(v => v.Code));
                var notFoundInMemory = validatedFound.Where(v => v.Item2 != 0)
                                                     .Concat(validatedNotFound)
                                                     .ToDictionary(v => v.Item1,
                                                                   v => v.Item2 == 0 ? FindResult.NotFound : v.Item2,
                                                                   new TypedIdComparer());
                return (found1, notFoundInMemory);
            }

            // Slow path: repository and remote lookup for the codes still missing.
            var founded = GetItems(notCachedInMemory)
                            .ToArray();
            _cacheUpdater!.Invoke().StartUpdateTimer();

            var foundInMemory = foundCacheItems.Where(v => v.Item != null)
                                               .Select(v => (v.Code, (v.TestItem, v.Item!, v.Items!)));
            var found = founded.Where(v => v.Item2.Item2 != null)
                                .Concat(foundInMemory)
                                .ToLookup(v => v.Item1, v => v.Item2, new TypedIdComparer());

            var notFound = founded.Where(v => v.Item2.Item2 == null)
                                  .Select(v => v.Item1)
                                  .ToList();
            TypedId[] notFoundSnapshot;
            lock (_notFound)
            {
                // Adds the new misses and takes a snapshot under the lock, so GetNotFound reads a
                // stable copy.
                notFound.ForEach(v => _notFound.Add(v));
                notFoundSnapshot = _notFound.ToArray();
            }

            var notFoundValidated = GetNotFound(codes, found, notFoundSnapshot);
            return (found, notFoundValidated);
        }

        private IDictionary<TypedId, FindResult> GetNotFound(IEnumerable<TypedId> codes,
                                                             ILookup<TypedId, (TypedId, T, IEnumerable<T>)> found,
                                                             IEnumerable<TypedId> notFoundCodes)
        {
            // Swaps each requested code for the CacheField of its first match, so an untyped code
            // is reported under its typed form.
            var codesWithCorrected = codes.Select(v => found.Contains(v) ? found[v].FirstOrDefault().Item1 : v);
            var notFoundValidated = IdFields.ValidateIds(codesWithCorrected);
            // Validation failures come first in this list, so ToDistinctDictionary keeps them over
            // a later NotFound for the same code.
            var notFound = notFoundValidated.Where(v => v.Item2 != 0)
                                            .Concat(notFoundCodes.Select(v => (v, FindResult.NotFound)))
                                            .ToList();

            var globalNotFound = notFound.ToDistinctDictionary(v => v.Item1, v => v.Item2, new TypedIdComparer());
            // Returns only codes with a nonzero result, keyed by their corrected form.
            return codesWithCorrected.Select(v => (v, globalNotFound.GetValueOrDefault(v)))
                                     .Where(v => v.Item2 != 0)
                                     .ToDistinctDictionary(v => v.Item1, v => v.Item2, new TypedIdComparer());
        }
 
        private IEnumerable<(TypedId, (TypedId, T, IEnumerable<T>))> GetItems(IEnumerable<TypedId> codes)
        {
            if (!codes.Any())
            {
                return Enumerable.Empty<(TypedId, (TypedId, T, IEnumerable<T>))>();
            }

            // Primary ids from the index, with 0 (unresolved) dropped, are queried in batches. For
            // example, ids 5 and 7 give the filter PrimaryIdField + " in (5,7)".
            var items = codes.SelectMany(v => GetPrimaryKeys(v))
                             .ToList()
                             .Where(v => v.Id > 0)
                             .Distinct()
                             .PrepareInBatch(batch =>
                                     {
                                         var ids = string.Join(",", batch.Select(v => v.Id.ToString()));
                                         var filter = PrimaryIdField + " in (" + ids + ")";
                                         if (!filter.Is())
                                         {
                                             return Enumerable.Empty<T>();
                                         }

                                         return GetDataFromRepo(filter);
                                     })
                             .SelectMany(v => v)
                             .ToArray();
            // Puts the fetched rows into _cache and the index before each code is resolved again.
            AddPrimaryIds(items);

            var result = codes.SelectMany(v => GetItems(v)).ToArray();
            // A non-incremental cache in LocalStorage that found rows returns what it has, misses
            // included, without asking the remote source.
            if (!_cacheUpdater!.Invoke().IncrementalCache && items.Length != 0 && CacheState == CacheState.LocalStorage)
            {
                return result;
            }

            // No remote call is made when everything resolved and either the repository is
            // authoritative or every code was already asked once.
            if (result.All(v => v.Item2.Item2 != null) && (CacheState == CacheState.LocalStorage || result.All(v => WasAskedFromDh(v.Item1))))
            {
                return result;
            }

            var notFound = result.Where(v => v.Item2.Item2 == null)
                .Select(v => v.Item1)
                .ToArray();

#pragma warning disable UF0001 // Не используйте ref или out параметры в лямбда-выражениях для асинхронных методов
            // A single remote task covers all the misses.
            var dhTask = Task.Run(async () =>await GetDataFromDhAsync(notFound));
#pragma warning restore UF0001 // Не используйте ref или out параметры в лямбда-выражениях для асинхронных методов
            lock (_askedFromDh)
            {
                notFound.ForEach(v =>
                {
                    // Each missed code is registered against the task and marked as asked under
                    // one lock. TryAdd keeps a task already registered for a code.
                    _codesTasks.TryAdd(v, dhTask);
                    _askedFromDh.Add(v);
                });
            }
            // Blocks until the remote items arrive, then indexes them so the retry below can find
            // them.
            var dhItems = dhTask.Result.ToArray();
            AddPrimaryIds(dhItems);

            // Resolves the misses again with usePartialPrimaryKeys set, so GetPrimaryKeys consults
            // the index regardless of the state.
            return result.Where(v => v.Item2.Item2 != null)
                         .Concat(notFound.SelectMany(v => GetItems(v, true)))
                         .ToArray();
        }

        private IEnumerable<(TypedId, (TypedId, T, IEnumerable<T>))> GetItems(TypedId code, bool usePartialPrimaryKeys = false)
        {
            // For a typed code that has a validator, a valid code is looked up by its first
            // corrected id, and an invalid one as given. The original code stays the result key.
            if (code.Type.Is() && _validators.Value.TryGetValue(code.Type, out var validator))
            {
                var (validation, corrected) = validator.ValidateCode(code.Id);
                if (validation != 0)
                {
                    return GetDetails(code, null);
                }

                return GetDetails(code, new TypedId(corrected.First(), code.Type));
            }

            return GetDetails(code, null);

            IEnumerable<(TypedId, (TypedId, T, IEnumerable<T>))> GetDetails(TypedId inCode, TypedId? correctedCode)
            {
                var askCode = correctedCode ?? inCode;
                return GetPrimaryKeys(askCode, usePartialPrimaryKeys)
                            .Select(v => (inCode, (v.Code, _cache.GetValueOrDefault(v.Id), v.Ids?.Select(i => _cache.GetValueOrDefault(i, GetByPrimaryId(i))))));
            }
        }

        private (TypedId Code, TypedId TestItem, T Item, IEnumerable<T> Items)[] GetFromMemoryCache(IEnumerable<TypedId> codes)
        {
            return codes.SelectMany(c =>
            {
                // выгодней подгрузить весь список из хранилища сразу
                if (_cacheState != CacheState.LocalStorage && !WasAskedFromDh(c))
                {
                    // Returns a placeholder with a null item, which marks the code for fetching in
                    // FindAllItems.
                    return new (TypedId Code, TypedId TestItem, T Item, IEnumerable<T> Items)[] { (c, default(TypedId), default(T)!, Enumerable.Empty<T>()) };
                }
                var result = GetPrimaryKeys(c).Select(v => (c,
                                                            v.Code,
                                                            _cache.GetValueOrDefault(v.Id),
                                                            v.Ids?.Select(i => _cache.GetValueOrDefault(i, GetByPrimaryId(i)))));
                if (!result.Any())
                {
                    return new (TypedId Code, TypedId TestItem, T Item, IEnumerable<T> Items)[] { (c, default(TypedId), default(T)!, Enumerable.Empty<T>()) };
                }

                return result;
            })
                     .ToArray();
        }

        private IEnumerable<(TypedId Code, long Id, HashSet<long> Ids)> GetPrimaryKeys(TypedId id, bool usePartialPrimaryKeys = false)
        {
            // Returns one entry with id 0, meaning unresolved, when the index may not be trusted
            // for this code: the state is not LocalStorage, the code was never asked remotely, and
            // no override is set.
            if (_cacheState != CacheState.LocalStorage
                && !WasAskedFromDh(id)
                && !usePartialPrimaryKeys)
            {
                return new (TypedId Code, long Id, HashSet<long> Ids)[] { (id, 0, new HashSet<long>()) };
            }

            var idsList = GetTypedIds(id);
            if (!idsList.Any())
            {
                return new (TypedId Code, long Id, HashSet<long> Ids)[] { (id, 0, new HashSet<long>()) };
            }

            return idsList;

            IEnumerable<(TypedId Code, long Id, HashSet<long> Ids)> GetTypedIds(TypedId id)
            {
                // A typed code needs an exact key. A miss yields id 0 and a null set from the
                // default tuple.
                if (id.Type.Is())
                {
                    var item = _primaryIds.GetValueOrDefault(id);
                    yield return (id, item.id, item.ids);
                    yield break;
                }

                // An untyped code is tried under each id field name in upper case, so one code can
                // yield several matches, one per field that indexes it.
                foreach (var field in IdFields)
                {
                    var tId = new TypedId(id.Id, field.Name.ToUpper());
                    if (_primaryIds.TryGetValue(tId, out var item))
                    {
                        yield return (tId, item.id, item.ids);
                    }
                }
            }
        }

        private void AddPrimaryIds(IEnumerable<T> items)
        {
            if (items.HasNothing())
            {
                return;
            }

            _logger.Trace($"Добавление ключей начато для {items.Count()} объектов в {GetType().Name}");
            // Reads the value of each id field from the item through reflection, by the property
            // named after the field.
            var properties = typeof(T).GetPropertiesDict();
            var cachedIds = IdFields.Select(v => (v, prop: properties[v.Name]));
            // Sorting first means that, among new items sharing a code, the first in sort order
            // becomes the main id.
            var sorted = SortIssues?.Invoke(items);
            var cachedItems = (sorted ?? items).ToArray();
            foreach (var item in cachedItems)
            {
                var primaryId = item.GetPrimaryId();
                _cache.TryAdd(primaryId, item);
                foreach (var (field, prop) in cachedIds)
                {
                    AddPrimaryId(primaryId, prop.GetValue(item), prop.Name, field, cachedItems);
                }
            }

            _logger.Trace($"Добавление ключей закончено для {items.Count()} объектов в {GetType().Name}");
        }

        private void AddPrimaryId(long primaryId, object? codeValue, string? codeType, CacheIdField cacheIdField, IEnumerable<T>? dhItems = null)
        {
            switch (codeValue)
            {
                // A long zero means no code. Other values are indexed by their string form, under
                // the property name as type.
                case long value when value == 0:
                    return;
                default:
                    var codeString = codeValue?.ToString();
                    if (codeString.IsNone())
                    {
                        return;
                    }

                    var id = new TypedId(codeString!, codeType!);
                    // The trimmed form is indexed too, so codes that differ only in trimming
                    // resolve to the same items.
                    lock (_primaryIds)
                    {
                        AddId(id);
                        AddId(id.GetTrimmed());
                    }
                    break;
            }

            void AddId(TypedId? id)
            {
                if (!id.HasValue)
                {
                    return;
                }

                if (_primaryIds.TryGetValue(id.Value, out var item))
                {
                    // NoIssues fields keep only the first primary id. An id already recorded is
                    // not added twice.
                    if (cacheIdField.NoIssues || item.id == primaryId || item.ids.Contains(primaryId))
                    {
                        return;
                    }

                    // Without a sort, or in LocalStorage, the new id is appended to a copy of the
                    // set and the main id is kept.
                    if (_cacheState == CacheState.LocalStorage || SortIssues == null)
                    {
                        _primaryIds[id.Value] = (item.id, new HashSet<long>(item.ids) { primaryId });
                        return;
                    }

                    // Otherwise every item sharing the code is reloaded from the repository,
                    // merged with dhItems, deduplicated and sorted. For example, main 5 and new 9
                    // may give (9, {5}).
                    var idsList = (new long[] { item.id, primaryId }).Concat(item.ids).ToHashSet();
                    var filter = PrimaryIdField + " in (" + string.Join(",", idsList.Select(v => v.ToString())) + ")";
                    var dbItems = GetDataFromRepo(filter);
                    var additionalItems = dhItems?.Where(v => idsList.Contains(v.GetPrimaryId())) ?? Enumerable.Empty<T>();
                    var allItems = dbItems.Concat(additionalItems);
                    var finalItems = allItems.ToDistinctDictionary(v => v.GetPrimaryId(), v => v)
                                             .Values;
                    var sorted = SortIssues(finalItems);
                    var firstId = sorted.FirstOrDefault()?.GetPrimaryId() ?? 0;
                    // If the sort returns nothing, the new id is appended to the set.
                    if (firstId == 0)
                    {
                        _primaryIds[id.Value] = (item.id, new HashSet<long>(item.ids) { primaryId });
                        return;
                    }

                    _primaryIds[id.Value] = (firstId, sorted.Skip(1).Select(v => v.GetPrimaryId()).ToHashSet());
                }
                else
                {
                    _ = _primaryIds.TryAdd(id.Value, (primaryId, new HashSet<long>()));
                }
            }
        }

        public void LoadPrimaryIds()
        {
            // Runs only when data is not kept in memory and the repository has rows. The updater
            // must be non-null.
            if (_cacheState == CacheState.InMemory
                || !_cacheUpdater!.Invoke().HasDataInRepo())
            {
                return;
            }

            _logger.Trace("Загрузка ключей начата в " + GetType().Name);
            _primaryIds.Clear();
            var allKeyValues = GetKeyValues()
                                .ToDictionary(v => Convert.ToInt64(v[0]));
            var cachedColumns = IdFields.ToArray();
            var cachedIds = IdFields.ToArray();
            var items = allKeyValues.Values;
            foreach (var item in items)
            {
                for (int i = 0; i < cachedColumns.Length; i++)
                {
                    // Column i holds the value of IdFields[i]. Column 0 is both the primary id and
                    // the first field's value.
                    LoadPrimaryId(Convert.ToInt64(item[0]), item[i], cachedColumns[i].Name, cachedIds[i], allKeyValues);
                }
            }

            GC.Collect();
            _logger.Trace("Загрузка ключей закончена в " + GetType().Name);
        }

        /// <summary>
        /// Follows the same rules as AddPrimaryId, but takes no lock and sorts in-memory key rows
        /// instead of querying the repository.
        /// </summary>
        private void LoadPrimaryId(long primaryId, object? codeValue, string? codeType, CacheIdField cacheIdField, Dictionary<long, object[]> allKeyValues)
        {
            switch (codeValue)
            {
                case long value when value == 0:
                    return;
                default:
                    var codeString = codeValue?.ToString();
                    if (codeString.IsNone())
                    {
                        return;
                    }

                    var id = new TypedId(codeString!, codeType!);
                    AddId(id);
                    AddId(id.GetTrimmed());
                    break;
            }

            void AddId(TypedId? id)
            {
                if (!id.HasValue)
                {
                    return;
                }

                if (_primaryIds.TryGetValue(id.Value, out var item))
                {
                    if (cacheIdField.NoIssues || item.id == primaryId || item.ids.Contains(primaryId))
                    {
                        return;
                    }

                    if (_cacheState == CacheState.LocalStorage || SortKeyItems == null)
                    {
                        // Mutates the stored set in place rather than replacing the entry.
                        item.ids.Add(primaryId);
                        return;
                    }

                    // Gathers the key rows of all ids sharing the code. Ids without a row are
                    // dropped.
                    var allItems = (new long[] { item.id, primaryId })
                                    .Concat(item.ids)
                                    .Select(v => allKeyValues.GetValueOrDefault(v))
                                    .Where(v => v != null);

                    var sorted = SortKeyItems(allItems);
                    // A first column that is not a boxed long gives null and so 0, which falls
                    // back to appending the id.
                    var firstId = sorted.FirstOrDefault()?[0] as long? ?? 0;
                    if (firstId == 0)
                    {
                        item.ids.Add(primaryId);
                        return;
                    }

                    // Replaces the entry so that the first sorted row becomes the main id and the
                    // others the set.
                    _ = _primaryIds.TryRemove(id.Value, out _);
                    _primaryIds.TryAdd(id.Value, (firstId, sorted.Skip(1).Select(v => (long)v[0]).ToHashSet()));
                }
                else
                {
                    _ = _primaryIds.TryAdd(id.Value, (primaryId, new HashSet<long>()));
                }
            }
        }

        private async Task<bool> WaitQueuedAsync(IEnumerable<TypedId> codes)
        {
            // Keeps the requested codes whose task has not run to completion; faulted and
            // cancelled tasks are included here but end the wait below.
            var queued = codes.Intersect(_codesTasks.Where(v => v.Value.Status != TaskStatus.RanToCompletion).Select(v => v.Key), new TypedIdComparer()).ToArray();
            if (queued.HasNothing())
            {
                return false;
            }

            // Polls every WaitDelay ms. IsTaskRunning drops finished entries as it goes. The
            // method returns true only if there was something to wait for.
            while (queued.Any(code => _codesTasks.TryGetValue(code, out var task) && IsTaskRunning(code, task)))
            {
                await Task.Delay(TimeSpan.FromMilliseconds(WaitDelay));
            }
            return true;
        }

        private List<TypedId> CleanCodes(IEnumerable<TypedId>? codes)
        {
            // Distinct uses TypedId's default equality, not TypedIdComparer. Codes with an empty
            // id are dropped, and null input gives an empty list.
            return codes?.Distinct().Where(v => v.Id.Is()).ToList() ?? new();
        }

        private T GetByPrimaryId(long id)
        {
            // Queries PrimaryIdField=id. The result is null when no row matches.
            return GetDataFromRepo($"{PrimaryIdField}={id}").FirstOrDefault()!;
        }

        private bool IsTaskRunning(TypedId code, Task task)
        {
            if (!task.IsCompleted)
            {
                return true;
            }

            // Removing the finished entry means later calls stop waiting for this code.
            _ = _codesTasks.TryRemove(code, out _);
            return false;
        }

        private bool IsKnownNotFound(TypedId code)
        {
            lock (_notFound)
            {
                // Reads under the same lock that FindAllItems uses when adding.
                return _notFound.Contains(code);
            }
        }

        private bool WasAskedFromDh(TypedId code)
        {
            lock (_askedFromDh)
            {
                // Reads under the same lock that GetItems uses when marking codes as asked.
                return _askedFromDh.Contains(code);
            }
        }
    }
}
