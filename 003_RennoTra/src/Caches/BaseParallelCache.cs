/*
 * Caches data items by string code and fetches missing codes in batches, so that concurrent
 * callers do not request the same code twice. Every instance of a concrete subclass shares one
 * cache dictionary, but each instance keeps its own map of running fetch tasks. FindItemsAsync
 * splits the codes under a lock, starts one GetDataAsync batch for the codes nobody is fetching
 * yet, then waits for that batch and polls for the rest before reading the results back from the
 * cache.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace RennoTra.Caches {
	public abstract class BaseParallelCache<TKey, TData> where TData : class {
		/// <summary>
		/// Keyed by GetType().FullName, so every instance of the same subclass reads and fills the
		/// same entries.
		/// </summary>
		private readonly static ConcurrentDictionary<string, ConcurrentDictionary<(string code, TKey key), TData>> _caches = new ConcurrentDictionary<string, ConcurrentDictionary<(string, TKey), TData>>();
		private readonly static object _cacheLocker = new object();

		private readonly ConcurrentDictionary<(string code, TKey key), TData> _cache;

		protected abstract (string code, TKey key) CreateKey(string code);

		protected abstract Task<IEnumerable<(string code, TData data)>> GetDataAsync(IEnumerable<string> notQueued);

		/// <summary>
		/// Maps each code to the batch task that is loading it, so several codes can share one
		/// task.
		/// </summary>
		private readonly ConcurrentDictionary<string, Task> _codesTasks = new ConcurrentDictionary<string, Task>(StringComparer.InvariantCultureIgnoreCase);

		public int WaitDelay { get; set; } = 100;

		public BaseParallelCache() {
			if (!_caches.TryGetValue(GetType().FullName, out _cache)) {
				_cache = new ConcurrentDictionary<(string code, TKey key), TData>();
				_caches.TryAdd(GetType().FullName, _cache);
			}
		}

		/// <summary>
		/// Empties the cache that the whole subclass shares, but only this instance's task map.
		/// </summary>
		public void Clear() {
			lock (_cacheLocker) {
				_cache.Clear();
				_codesTasks.Clear();
			}
		}

		protected async Task<IEnumerable<(string code, TKey data, TData value)>> FindItemsAsync(IEnumerable<string> codes) {
			if (codes.HasNothing()) return Enumerable.Empty<(string code, TKey data, TData value)>();
			Task queryTask;
			Task waitCachedTask;
			string[] codesList;
			(string code, TKey data, TData value)[] existsCached;
			IEnumerable<(string code, TKey data, TData value)> notCached;
			lock (_cacheLocker) {
				// Example: codes "a" and "B" with A cached and B being fetched by an earlier call
				// give existsCached a, queued B and an empty notQueued, so queryTask finishes at
				// once and the call only waits for the earlier batch.
				var fromCache = codes.Select(GetFromCache).ToList();
				existsCached = fromCache.NoNulls(v => v.value).ToArray();
				codesList = fromCache.Where(v => v.value == null).Select(v => v.code).ToArray();
				// Codes with a still running task in _codesTasks are not fetched again by this call; it
				// only waits for them.
				var queued = codesList.Where(v => _codesTasks.TryGetValue(v, out var t) && !t.IsCompleted).ToArray();
				var notQueued = codesList.Except(queued, StringComparer.InvariantCultureIgnoreCase).ToList();
				// The batch starts and is registered for its codes before the lock is released, so
				// a concurrent call sees these codes as queued.
				queryTask = GetNotQueuedAsync(notQueued);
				notQueued.ForEach(v => _codesTasks[v] = queryTask);

				waitCachedTask = WaitNotCachedAsync(codesList);
			}
			// Waits until this call's fetch and any earlier fetches of the
			// same codes have finished.
			await Task.WhenAll(waitCachedTask, queryTask);
			// Codes that the fetch did not return are still missing here and are left out of the
			// result.
			notCached = codesList.Select(GetFromCache).NoNulls(v => v.value);

			return existsCached
				.Concat(notCached)
				.Select(v => (v.code, key: v.data, value: v.value))
				.ToArray();
		}

		protected (string code, TKey data, TData value) GetFromCache(string code) {
			// The key uses the upper-cased code, so lookups ignore case; the tuple keeps the code
			// as it was passed in.
			var key = CreateKey(code.ToUpper());
			if (!_cache.TryGetValue(key, out var existsValue)) return (code, key.key, null);
			return (code, key.key, existsValue);
		}

		private async Task<IEnumerable<(string code, TData data)>> GetNotQueuedAsync(IEnumerable<string> codes) {
			if (!codes.HasAny())
				return Enumerable.Empty<(string code, TData data)>();
			var downloaded = await GetDataAsync(codes);
			var res = downloaded?.NoNulls(v => v.data).ToList();
			lock (_cacheLocker) {
				if (res.HasAny())
					res.ForEach(v => _cache.TryAdd(CreateKey(v.code.ToUpper()), v.data));
			}
			return downloaded ?? Enumerable.Empty<(string code, TData data)>();
		}

		private async Task WaitNotCachedAsync(IEnumerable<string> codes) {
			if (codes.HasNothing()) return;
			while (codes.Any(code => {
				// A code whose task is no longer registered (the map was cleared) is not waited
				// for any more.
				if (!_codesTasks.TryGetValue(code, out var task)) return false;
				return !task.IsCompleted;
			})) await Task.Delay(TimeSpan.FromMilliseconds(WaitDelay));
		}
	}
}
