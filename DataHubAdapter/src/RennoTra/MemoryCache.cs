/*
 * Keeps query results in memory under string keys, each with an expiry time, and shares one lazily
 * created instance through Default. Entries expire in two ways. A timer removes them once a
 * minute, and a reader removes an expired entry when it looks it up. SuspendCleanup sets a flag
 * that stops both kinds of removal, so expired entries stay readable until ResumeCleanup is
 * called. Keys for adapter methods come from CacheService.MakeKey, and writes replace any entry
 * already stored under the same key.
 */
using DataHubAdapter;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace RennoTra
{
    public class MemoryCache : IMemoryCache, IDisposable
    {
        #region private
        #region singleton
        private static MemoryCache _instance;
        private static readonly object InstanceLock = new object();
        #endregion singleton
        #region store
        private class MemoryCacheItem
        {
            public IQueryResult Value { get; private set; }
            public DateTime Expiration { get; private set; }
            public MemoryCacheItem(IQueryResult value, DateTime expiration)
            {
                Value = value;
                Expiration = expiration;
            }
        }
        private readonly ConcurrentDictionary<string, MemoryCacheItem> _store = 
            new ConcurrentDictionary<string, MemoryCacheItem>();
        #endregion store
        #region cleaner
        private readonly Timer _cleanupTimer;
        private volatile bool _isCleanupSuspended;
        private static readonly TimeSpan _defaultExpiration = TimeSpan.FromMinutes(60);
        /// <summary>
        /// Optional and static. Each call is null-conditional, so a missing logger only drops the
        /// message, and a logger set after construction misses the constructor's message.
        /// </summary>
        public static RennoTra.Log.IAddInLogger Logger { get; set; }
        #endregion cleaner
        #endregion private
        
        public MemoryCache()
        {
            // The first run comes one minute after construction, then runs repeat every minute on
            // a thread-pool thread.
            _cleanupTimer = new Timer(DoCleanup, null, TimeSpan.FromMinutes(1), TimeSpan.FromMinutes(1));
            Logger?.Debug("Таймер очистки MemoryCache запущен");
        }

        public int Count => _store.Count;

        public bool HasKey(string key) => _store.ContainsKey(key);

        public static MemoryCache Default
        {
            get
            {
                if (_instance == null)
                {
                    lock (InstanceLock)
                    {
                        // The lock and the second null check ensure that threads arriving together
                        // still create only one instance.
                        Thread.MemoryBarrier();
                        if (_instance == null)
                        {
                            _instance = new MemoryCache();
                        }
                    }
                }
                return _instance;
            }
        }

        #region Store operations

        public DateTime GetDefaultExpiration()
        {
            // Uses local time, the same clock that every expiry check in this class compares
            // against.
            return DateTime.Now + _defaultExpiration;
        }

        public void Add(string key, IQueryResult value, DateTime? expiration = null)
        {
            var item = new MemoryCacheItem(value, expiration ?? GetDefaultExpiration());
            // An existing entry under the key is replaced, along with its expiry.
            _store.AddOrUpdate(key, item, (k, oldValue) => item);
        }

        public void Add<T>(string methodName, IQueryResult item, object request = null, object id = null) where T : BaseAdapter
        {
            if (request == null && id == null)
            {
                throw new Exception("Ошибка добавления в кэш: request или id не должно быть null.");
            }

            // When id is null and request yields no key values, MakeKey returns null, and
            // AddOrUpdate then throws ArgumentNullException.
            var key = CacheService.MakeKey<T>(methodName, request, id);
            Add(key, item);
        }

        public bool Remove(string key)
        {
            return _store.TryRemove(key, out var _);
        }

        public object this[string key]
        {
            get
            {
                if (!_store.ContainsKey(key)) return null;

                // Checked again because the timer may remove the entry between ContainsKey and
                // TryGetValue.
                if (!_store.TryGetValue(key, out var item)) return null;

                // An entry is expired only when its time is strictly past. It is still served
                // while cleanup is suspended.
                if (!_isCleanupSuspended && item.Expiration < DateTime.Now)
                {
                    _store.TryRemove(key, out var _);
                    return null;
                }

                // Returns the value held inside the stored IQueryResult, not the result object
                // itself.
                return item.Value.Value;
            }
        }

        public IQueryResult GetItem(string key)
        {
            if (!_store.ContainsKey(key)) return null;

            if (!_store.TryGetValue(key, out var item)) return null;

            if (!_isCleanupSuspended && item.Expiration < DateTime.Now)
            {
                _store.TryRemove(key, out var _);
                return null;
            }

            return item.Value;
        }

        public IEnumerable<T> Items<T>() where T: class
        {
            // Includes entries that have expired but have not yet been removed, and skips values
            // that are not of type T.
            return _store.Select(item => item.Value.Value).OfType<T>();
        }

        #endregion Store operations

        #region Cleaner
        private void DoCleanup(object state)
        {
            // Некоторые операции блокируют работу MemoryCache. Во время выполнения этих операция
            // нет необходимости запускать очистку кэша.
            if (_isCleanupSuspended) return;

            try
            {
                var now = DateTime.Now;
				// Copies the expired keys into a list first, then removes them, rather than
				// deleting while enumerating the live dictionary.
				var expiredKeys = _store
                    .Where(item => item.Value.Expiration <= now)
                    .Select(item => item.Key)
                    .ToList();

                foreach (var key in expiredKeys)
                {
                    _store.TryRemove(key, out var _);
                }
            }
            catch (Exception ex)
            {
                // Logs the exception here so it does not escape the timer callback.
                Logger?.WarnException("Операция очистки кэша закончилась неудачно", ex);
            }
        }

        public void SuspendCleanup()
        {
            Logger?.Debug("Очистка кэша приостановлена");
            // Also stops readers from removing expired entries, so results stay stable while
            // suspended.
            _isCleanupSuspended = true;
        }

        public void ResumeCleanup()
        {
            Logger?.Debug("Очистка кэша включена");
            _isCleanupSuspended = false;
        }

        public void Clear()
        {
            try
            {
                _store.Clear();
            }
            catch (Exception ex)
            {
                Logger?.WarnException("Операция очистки кэша закончилась неудачно", ex);
            }
        }

        public void Dispose()
        {
            if (_cleanupTimer == null) return;

            var ev = new ManualResetEvent(false);
            // The event is signalled once all pending timer callbacks finish. The wait is capped
            // at one second, and stored entries are not cleared.
            _cleanupTimer.Dispose(ev);
            ev.WaitOne(TimeSpan.FromSeconds(1));
        }

        #endregion Cleaner
    }
}
