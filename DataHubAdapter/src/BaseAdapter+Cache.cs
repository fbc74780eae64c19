/*
 * Caches DataHub query results in the adapter's memory cache, keyed through options that
 * CacheService reads from the calling adapter method, which is found by reflection from the
 * caller's name. AddToCache builds a key per request and goes through TryCache, while
 * AddAllToCache stores one result under the method's key prefix for every request. CheckCache
 * accepts a stored result only if it succeeded or failed with DataHubBusinessException, so other
 * failures are fetched again. When the options list properties to request in full, the request is
 * sent as a copy with those properties set to null.
 */
using RennoTra;
using RennoTra.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;



namespace DataHubAdapter
{
    public abstract partial class BaseAdapter
    {
        protected internal async Task<IQueryResult<TResponse>> AddAllToCache<TRequest, TResponse>(string action,
            CancellationToken token, TRequest request, Func<string, CancellationToken, TRequest, Task<IQueryResult<TResponse>>> task,  [CallerMemberName]string callerName = "")
            where TRequest : class
            where TResponse : class
        {
            // callerName is filled in by the compiler with the calling method's name.
            // GetMethod(string) throws AmbiguousMatchException if the adapter has overloads with
            // that name.
            var methodInfo = GetType().GetMethod(callerName);
            var ci = CacheService.GetCallerInfo(methodInfo);

            // The key is the prefix alone, so a later request of any content gets the first stored
            // result.
            if (CheckCache<TResponse>(ci.KeyPrefix, out var data))
                return data;

            data = await task(action, token, request);
            // Failed results are stored too; the next CheckCache drops those that are not business
            // errors.
            _cache.Add(ci.KeyPrefix, data);
            return data;
        }

        protected internal async Task<IQueryResult<TResponse>> AddToCache<TRequest, TResponse>(string action, 
            CancellationToken token, TRequest request, Func<string, CancellationToken, TRequest, Task<IQueryResult<TResponse>>> task, [CallerMemberName]string callerName = "")
        {
            var methodInfo = GetType().GetMethod(callerName);
            var ci = CacheService.GetCallerInfo(methodInfo);
            var cachekey = MakeKey(ci, request);
            // A null key means the method is not cacheable, so the call goes straight through.
            if (cachekey == null)
            {
                return await task(action, token, request);
            }


            return await TryCache(cachekey, action, token, request, ci, task);
        }

        protected internal async Task<IQueryResult<IEnumerable<TResponse>>> AddToCache<TRequest, TResponse>(
            string action, CancellationToken token, TRequest request,
            Func<string, CancellationToken, TRequest, Task<IQueryResult<IEnumerable<TResponse>>>> task,
            [CallerMemberName]
            string callerName = "")
        {
            var methodInfo = GetType().GetMethod(callerName);
            var ci = CacheService.GetCallerInfo(methodInfo);
            var cachekey = MakeKey(ci, request);
            if (cachekey == null)
            {
                return await task(action, token, request);
            }

            return await TryCache(cachekey, action, token, request, ci, task);
        }

        protected internal async Task<IQueryResult<IEnumerable<TResponse>>> AddToCache<TRequest, TResponse>(
            string action, CancellationToken token, TRequest request,
            Func<string, CancellationToken, Task<IQueryResult<IEnumerable<TResponse>>>> task,
            [CallerMemberName]
            string callerName = "")
        {
            var methodInfo = GetType().GetMethod(callerName);
            var ci = CacheService.GetCallerInfo(methodInfo);
            var cachekey = MakeKey(ci, request);
            if (cachekey == null)
            {
                // The request only feeds the key; this task never receives it.
                return await task(action, token);
            }

            return await TryCache<TRequest, IEnumerable<TResponse>>(cachekey, action, token, request, ci, async (addr, tk, req) => await task(addr, tk));
        }

        /// <summary>
        /// Специальный вид метода для запросов типа "RequestFintoolRepoRateList", у которых нет Request объекта. Можно использовать с ForceCacheAndRequestAllAttribute
        /// </summary>
        protected internal async Task<IQueryResult<T>> AddAllToCache<T>(string action,
            CancellationToken token,
            Func<string, CancellationToken, Task<IQueryResult<T>>> task,
            [CallerMemberName]string callerName = "") where T : class
        {
            var methodInfo = GetType().GetMethod(callerName);
            var ci = CacheService.GetCallerInfo(methodInfo);

            if (CheckCache<T>(ci.KeyPrefix, out var data))
                return data;

            data = await task(action, token);
            _cache.Add(ci.KeyPrefix, data);
            return data;
        }

        /// <summary>
        /// Пытаемся получить данные из кеша
        /// </summary>
        private async Task<IQueryResult<TResponse>> TryCache<TRequest, TResponse>(string cachekey, string action,
            CancellationToken token, TRequest request, CacheService.CacheableOptions ci, Func<string, CancellationToken, TRequest, Task<IQueryResult<TResponse>>> task)
        {
            // CheckCache has already removed rejected failures. An entry still present here is of
            // another result type and is dropped, while a key present with a null value yields an
            // empty result without a request.
            if (CheckCache<TResponse>(cachekey, out var data))
                return data;

            if (_cache[cachekey] != null)
            {
                _cache.Remove(cachekey);
            }
            else if (_cache.HasKey(cachekey))
            {
                return new QueryResult<TResponse>();
            }

            // With RequestAll options, the broad request goes out, but its response is stored
            // under the key of the original request.
            var newRquest = ci.RequestAll == null ? request : GetNewBody(request, ci);
            data = await task(action, token, newRquest);

            // Null results are not stored, so the next call asks again.
            if (data != null)
                _cache.Add(cachekey, data);
            return data;
        }

        private bool CheckCache<TResponse>(string Key, out IQueryResult<TResponse> data)
        {
            data = null;
            if (_cache.GetItem(Key) is IQueryResult<TResponse> r)
            {
                // Business errors are kept as final answers. Network and all other failures are
                // removed, so the next call retries.
                if (r.Success || r.Exception is DataHubBusinessException)
                {
                    data = r;
                    return true;
                }
                _cache.Remove(Key); //если валится DataHubNetworkException, то запрос пробуем вновь
            }

            return false;
        }

        /// <summary>
        /// Makes a shallow copy through the public parameterless constructor and every public
        /// property, so the type needs such a constructor and settable properties. Then it sets the
        /// RequestAll properties, matched by exact name, to null.
        /// </summary>
        private static T GetNewBody<T>(T body, CacheService.CacheableOptions ci)
        {
            var properties = body.GetType().GetProperties();
            var newBody = Activator.CreateInstance(body.GetType());
            foreach (var propertyInfo in properties)
            {
                propertyInfo.SetValue(newBody, propertyInfo.GetValue(body, null), null);
            }
            if (ci?.RequestAll != null)
            {
                var excludeProperies = properties.Where(p => ci.RequestAll.Any(v => v == p.Name));
                foreach (var propertyInfo in excludeProperies)
                {
                    propertyInfo.SetValue(newBody, null, null);
                }
            }

            return (T) newBody;
        }

        private string MakeKey<T>(CacheService.CacheableOptions ci, T request)
        {
            // Methods not marked cacheable return no key, which the AddToCache callers treat as
            // "do not cache".
            if(!ci.IsCallerCacheable) return null;
            return ci.MakeKey(request);
        }

        private string Action(CacheService.CacheableOptions ci)
        {
            return GetType().Name + "." + ci.CallerName;
        }
    }
}
