/*
 * Static helpers that build IQueryResult values, carry RequestId and Request over from an earlier
 * result, and merge many results into one. FetchPagedBatchedRequest ties them together: it splits
 * a request's ids into batches on shallow clones and fetches the pages of each clone. It then
 * reduces the per-batch results with ValueOrFail, where any single failure replaces the combined
 * data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Efir.DataHub.Models.Models;
using Efir.DataHub.Models.Requests.V2;

namespace DataHubAdapter
{
    /// <summary>
    /// Фабрика по созданию <see cref="IQueryResult{T}"/>
    /// </summary>
    public static class QueryResult
    {
        /// <summary>
        /// Wraps a value as a successful result; with no previous result, RequestId and Request
        /// stay null.
        /// </summary>
        public static IQueryResult<T> FromResult<T>(T data, IQueryResult prevResult = null)
        {
            return new QueryResult<T>(data)
            {
                RequestId = prevResult?.RequestId,
                Request = prevResult?.Request
            };
        }
        
        /// <summary>
        /// ToList materializes the sequence once, so later readers of Value do not re-run a lazy
        /// query.
        /// </summary>
        public static IQueryResult<IEnumerable<T>> FromResult<T>(this IEnumerable<T> data, IQueryResult prevResult = null)
        {
            return new QueryResult<IEnumerable<T>>(data.ToList())
            {
                RequestId = prevResult?.RequestId,
                Request = prevResult?.Request
            };
        }

        /// <summary>
        /// Only a DataHubException keeps the earlier RequestId and Request; any other exception
        /// yields a bare result without them.
        /// </summary>
        public static IQueryResult<T> FromException<T>(IQueryResult data)
        {
            return data.Exception is DataHubException dataHubException
                ? new QueryResult<T>(dataHubException)
                {
                    RequestId = data.RequestId,
                    Request = data.Request
                }
                : new QueryResult<T>(data.Exception);
        }

        public static IQueryResult<T> FromException<T>(this System.Exception ex)
        {
            return new QueryResult<T>(ex);
        }

        public static IQueryResult<IEnumerable<T>> ValueOrFail<T>(this IEnumerable<IQueryResult<IEnumerable<T>>> results)
        {
            // The first failed result is returned as it is. Only when none failed are the values
            // of all results gathered by Value() into a new result.
            return results.FirstOrDefault(v => v.Fail) ?? results.Value().FromResult();
        }

        public static async Task<IQueryResult<IEnumerable<T>>> ValueOrFail<T>(this Task<IEnumerable<IQueryResult<IEnumerable<T>>>> tasks)
        {
            return (await tasks.ConfigureAwait(false)).ValueOrFail();
        }

        public static async Task<IQueryResult<IEnumerable<T>>> ValueOrFail<T>(this Task<IEnumerable<IQueryResult<T>>> tasks)
        {
            var results = await tasks.ConfigureAwait(false);
            // A failure is rewrapped from its exception alone, so that result's RequestId and
            // Request do not carry over.
            var failed = results.FirstOrDefault(v => v.Fail);
            return failed == null
                ? results.Value().FromResult()
                : failed.Exception.FromException<IEnumerable<T>>();
        }

        public static Task<IQueryResult<IEnumerable<TFields>>> FetchPagedBatchedRequest<TRequest, TFields, TIds>(
            this TRequest request, 
            System.Func<TRequest, IEnumerable<TIds>> getIds, 
            System.Action<TRequest, IEnumerable<TIds>> setBatch,
            System.Func<TRequest, Task<IQueryResult<IEnumerable<TFields>>>> fetch)
            where TRequest : Request, IPagedRequest, new()
            where TFields : IFields
        {
            var inputIds = getIds(request);
            // With no ids, the original request is paged as a whole, without cloning or batching.
            if (inputIds.HasNothing())
            {
                return AllPagesFetcher.FetchAllPagesUntilEmptyAsync(request, fetch);
            }
            
            var batch = inputIds.Prepare100Batch(ids =>
            {
                // Each batch gets its own shallow clone, so setBatch works on a copy rather than
                // on the caller's request.
                var newRequest = request.CreateShallowClone();
                setBatch(newRequest, ids);
                return newRequest;
            });

            // Every batch clone is passed to FetchAllPagesUntilEmptyAsync with the same fetch
            // delegate.
            var tasks = AllPagesFetcher.FetchAsync(batch, page => AllPagesFetcher.FetchAllPagesUntilEmptyAsync(page, fetch));
            return tasks.ValueOrFail();
        }
    }
}
