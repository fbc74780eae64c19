/*
 * Collects every page of a paged DataHub request into one query result. FetchAllPages reads a
 * record counter from the first page to work out the page count, then fetches the remaining pages
 * through FetchAsync, which stops at the first null or failed response.
 * FetchAllPagesUntilEmptyAsync instead walks a lazy, unbounded sequence of page requests one at a
 * time until a page fails the caller's predicate. Both prepare the first page with FirstPage and
 * clone it for later pages with NextPages. Both return either the first failure they meet or a
 * single result whose Value chains the first page with the rest.
 */
using Efir.DataHub.Models.Models;
using Efir.DataHub.Models.Requests.V2;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace DataHubAdapter
{
    public static class AllPagesFetcher
    {
        /// <summary>
        /// Page size that FirstPage gives to a request whose pageSize is null.
        /// </summary>
        public const int DefaultPageSize = 5000;
        public const int MaxListSize = 100;

        /// <summary>
        /// Verdict returned by the append callback in the sequential loop: EmptyResult stops paging
        /// and Success asks for the next page.
        /// </summary>
        private enum AppendResult
        {
            Unknown,
            Success,
            EmptyResult
        }

        /// <summary>
        /// Minimal IQueryResult used for merged results and for synthetic failures. Success only
        /// means Value is not null, so a failure built here carries just an Exception and a
        /// RequestId.
        /// </summary>
        private class QueryResult<T> : IQueryResult<T>, IQueryResult
        {
            public T Value { get; set; }
            public Exception Exception { get; set; }
            public bool Success => Value != null;
            public bool Fail => Value == null;
            public string RequestId { get; set; }
            public object Request { get; set; }
            object IQueryResult.Value => Value;
        }

        /// <summary>
        /// Запрашивает страницы результатов из Хаба пока результат не будет пустым
        /// </summary>
        /// <typeparam name="TRequest">Тип запроса</typeparam>
        /// <typeparam name="T">Тип результата</typeparam>
        /// <param name="request">Запрос</param>
        /// <param name="fetch">Функция исполнения запроса</param>
        /// <param name="pageReadyNotify">Функция вызывается каждый раз, когда страница готова</param>
        /// <param name="checkEmpty">Проверка успешного ответа на пустоту</param>
        public static async Task<IQueryResult<IEnumerable<T>>> FetchAllPagesUntilEmptyAsync<TRequest, T>(
            this TRequest request,
            Func<TRequest, Task<IQueryResult<IEnumerable<T>>>> fetch,
            Action<TRequest, IQueryResult<IEnumerable<T>>> pageReadyNotify = null,
            Func<IQueryResult<IEnumerable<T>>, bool> checkEmpty = null)
            where TRequest : Request, IPagedRequest, new()
            where T : IFields
        {
            // Set when the caller supplies its own predicate. A short first page then no longer
            // ends paging, and only the predicate decides when to stop.
            var useSpecificStop = false;
            if (checkEmpty == null)
            {
                // The default predicate is true while a page has items; a false verdict is what
                // the loop treats as the empty page.
                checkEmpty = q => q.Value.HasAny();
            }
            else
            {
                useSpecificStop = true;
            }

            // FirstPage changes the caller's request in place (pageNum 1, default size). The
            // assignment keeps the possibly new instance, so later pages are cloned from it.
            var firstPage = await fetch(request = FirstPage(request)).ConfigureAwait(false);
            if (firstPage == null)
            {
                return new QueryResult<IEnumerable<T>>
                {
                    RequestId = request.requestId,
                    Exception = new Exception("Запрос не вернул данных")
                };
            }

            // With the default predicate, a first page shorter than pageSize is the last one. For
            // example, 1200 rows for pageSize 5000 return at once with no second call. The first
            // page is never passed to pageReadyNotify.
            if (firstPage.Fail || (!useSpecificStop && firstPage.Value.Count() < request.pageSize))
            {
                return firstPage;
            }

            // Pages 2, 3, ... are requested one by one. The page that fails the predicate is also
            // collected in result.
            var result = (await NextPages(request ?? FirstPage(request)).FetchUntilEmptyAsync(fetch, checkEmpty, pageReadyNotify).ConfigureAwait(false)).ToList();
            // Any failed page, including the synthetic one added when fetch returned null, makes
            // the whole call fail with that page.
            var fail = result.FirstOrDefault(v => v.Fail);
            if (fail != null)
            {
                return fail;
            }

            // The first page comes first, followed by the later pages in request order.
            return new QueryResult<IEnumerable<T>>
            {
                Value = result.Prepend(firstPage).SelectMany(v => v.Value),
                RequestId = request.requestId
            };
        }

        public static async Task<IQueryResult<IEnumerable<TResponse>>> FetchAllPages<TRequest, TResponse>(
            this TRequest request,
            Func<TRequest, Task<IQueryResult<IEnumerable<TResponse>>>> fetch,
            Action<TRequest, IQueryResult> pageReadyNotify = null)
            where TRequest : Request, IPagedRequest, new()
            where TResponse : class
        {
            var firstPage = await fetch(request = FirstPage(request)).ConfigureAwait(false);

            if (firstPage == null)
            {
                return new QueryResult<IEnumerable<TResponse>>
                {
                    RequestId = request.requestId,
                    Exception = new Exception("Запрос не вернул данных")
                };
            }

            if (firstPage.Fail)
            {
                return firstPage;
            }

            // The page count is derived from the counter on the first record and the size of the
            // first page; see GetLastPage.
            var lastPage = firstPage.Value.GetLastPage();
            // Covers both a single page and the -1 returned for an empty page or a missing or too
            // small counter.
            if (lastPage <= 1)
            {
                return firstPage;
            }

            // Pages 2..lastPage are all known up front, so they go through FetchAsync with
            // degreeOfParallelism 4. Results are collected in the order append is called, not
            // sorted by page.
            var result = (await NextPages(request ?? FirstPage(request), lastPage)
                .FetchAsync(fetch, pageReadyNotify).ConfigureAwait(false)).ToList();

            var fail = result.FirstOrDefault(v => v.Fail);
            if (fail != null)
            {
                return fail;
            }

            return new QueryResult<IEnumerable<TResponse>>
            {
                Value = result.Prepend(firstPage).SelectMany(v => v.Value),
                RequestId = request.requestId
            };
        }

        /// <summary>
        /// Estimates the page count by dividing the total, read by reflection from a property named
        /// counter on the first item, by the number of items on this page. Counter 12000 with 5000
        /// items gives ceil(2.4) = 3, and counter 5000 with 5000 items gives 1. A null or empty
        /// sequence, a missing or null counter, or a counter below the item count gives -1.
        /// </summary>
        public static int GetLastPage<TResponse>(this IEnumerable<TResponse> response)
            where TResponse : class
        {
            // total is the size of this page, not the requested pageSize.
            var total = response?.Count() ?? 0;
            var firstRec = response?.FirstOrDefault();
            int? GetCounter()
            {
                if (firstRec == null)
                {
                    return 0;
                }

                object rv = firstRec.GetType().GetProperties()
                    .FirstOrDefault(v => v.Name.EqualsInvariant("counter"))
                    ?.GetValue(firstRec);
                return rv == null ? (int?) null : Convert.ToInt32(rv);
            }

            var counter = GetCounter() ??  0;

            return counter >= total && total != 0
                ? Convert.ToInt32(Math.Ceiling((decimal) counter / (decimal) total))
                : -1;
        }
        /// <summary>
        /// Runs the requests with degree of parallelism 4 and returns the non-null responses. A
        /// null response, or a failed IQueryResult, cancels the requests not yet started. Nothing
        /// in the returned sequence marks that it stopped early.
        /// </summary>
        public static async Task<IEnumerable<TResponse>> FetchAsync<TRequest, TResponse>(
            this IEnumerable<TRequest> requests,
            Func<TRequest, Task<TResponse>> fetch)
        {
            if (requests.HasNothing())
            {
                return Enumerable.Empty<TResponse>();
            }

            var resp = new List<TResponse>();

            // Passing CancellationToken.None makes a linked source; an internal cancel is then
            // swallowed, because None is never cancelled.
            await requests.FetchAsync(fetch, (request, response) => resp.Add(response), 4, CancellationToken.None).ConfigureAwait(false);

            return resp;
        }

        /// <summary>
        /// Запуск нескольких запросов с параллельным сбором результата
        /// </summary>
        /// <param name="requests">Запросы</param>
        /// <param name="fetch">Исполнение запроса</param>
        /// <param name="batchReadyNotify">Уведомление о готовности партии результатов</param>
        public static async Task<IEnumerable<TResponse>> FetchAsync<TRequest, TResponse>(
            this IEnumerable<TRequest> requests,
            Func<TRequest, Task<TResponse>> fetch,
            Action<TRequest, IQueryResult> batchReadyNotify = null,
            int degreeOfParallelism = 4,
            CancellationToken? cancellationToken = null)
            where TResponse : IQueryResult
        {
            if (requests.HasNothing())
            {
                return Enumerable.Empty<TResponse>();
            }

            var resp = new List<TResponse>();

            // The callback runs inside the private overload's lock, so resp.Add and
            // batchReadyNotify never run at the same time. A failed response is still added, so
            // callers can find it through Fail.
            await requests.FetchAsync(fetch, (request, response) =>
                {
                    resp.Add(response);
                    batchReadyNotify?.Invoke(request, response);
                }, degreeOfParallelism, cancellationToken)
                .ConfigureAwait(false);

            return resp;
        }

        /// <summary>
        /// Shared engine of both public FetchAsync overloads. It appends non-null responses under a
        /// lock, and on the first null response or failed IQueryResult it cancels the rest and
        /// returns false; otherwise it returns true.
        /// </summary>
        private static async Task<bool> FetchAsync<TRequest, TResponse>(
            this IEnumerable<TRequest> requests,
            Func<TRequest, Task<TResponse>> fetch,
            Action<TRequest, TResponse> append,
            int degreeOfParallelism = 4,
            CancellationToken? cancellationToken = null)
        {
            if (requests == null)
            {
                throw new ArgumentNullException(nameof(requests));
            }

            var result = true;
            var itemsLock = new object();
            // An OperationCanceledException from the internal Cancel is swallowed and reported as
            // false. One caused by the caller's own token passes the filter and is rethrown.
            try
            {
                // Linking lets either the caller or an internal failure stop the loop through the
                // same cts.
                var cts = cancellationToken.HasValue
                    ? CancellationTokenSource.CreateLinkedTokenSource(cancellationToken.Value)
                    : new  CancellationTokenSource();
                using (cts)
                {
                    await requests.ForEachAsync(async (request, token) =>
                        {
                            token.ThrowIfCancellationRequested();

                            var res = await fetch(request).ConfigureAwait(false);

                            if (res != null)
                            {
                                // append may be reached from several requests at once, so it runs
                                // under itemsLock.
                                lock (itemsLock)
                                {
                                    append(request, res);
                                }
                            }

                            if (res == null || res is IQueryResult qr && qr.Fail)
                            {
                                cts.Cancel();
                                result = false;

                                return false;
                            }

                            return true;
                        }, cts.Token, degreeOfParallelism)
                        .ConfigureAwait(false);
                }
            }
            catch (OperationCanceledException) when (!(cancellationToken?.IsCancellationRequested ?? false))
            {
            }

            return result;
        }

        /// <summary>
        /// Prepares the first page in place. A null request becomes a new TRequest with a fresh
        /// GUID requestId, a null pageSize becomes 5000, and pageNum is forced to 1.
        /// </summary>
        private static TRequest FirstPage<TRequest>(this TRequest request)
            where TRequest : Request, IPagedRequest, new()
        {
            request = request ?? new TRequest { requestId = Guid.NewGuid().ToString() };
            request.pageSize = request.pageSize ?? DefaultPageSize;
            request.pageNum = 1;

            return request;
        }

        /// <summary>
        /// Builds requests for pages 2..lastPage; for example, lastPage 4 gives pages 2, 3 and 4.
        /// Each request is a deep clone, so concurrent requests do not share a pager. The Select is
        /// lazy, so every enumeration makes fresh clones. lastPage must be at least 1, because
        /// Range throws on a negative count.
        /// </summary>
        private static IEnumerable<TRequest> NextPages<TRequest>(this TRequest request, int lastPage)
            where TRequest : Request, IPagedRequest, new()
        {
            if (request == null)
            {
                throw new ArgumentNullException(nameof(request));
            }

            return Enumerable.Range(2, lastPage - 1).Select(page =>
            {
                var pagedRequest = request.CreateDeepClone();
                pagedRequest.pageNum = page;

                return pagedRequest;
            });
        }

        private static IEnumerable<TRequest> NextPages<TRequest>(this TRequest request)
            where TRequest : Request, IPagedRequest, new()
        {
            // Unbounded: Range(2, int.MaxValue - 1) ends exactly at int.MaxValue, so the consumer
            // must stop enumerating on its own.
            return request.NextPages(int.MaxValue);
        }

        /// <summary>
        /// Records every response in order, notifies the caller for each page and maps the
        /// predicate to AppendResult. If the loop hit a null response, a synthetic failure is
        /// appended so the caller's Fail check catches it.
        /// </summary>
        private static async Task<IEnumerable<IQueryResult<IEnumerable<T>>>> FetchUntilEmptyAsync<TRequest, T>(
            this IEnumerable<TRequest> requests,
            Func<TRequest, Task<IQueryResult<IEnumerable<T>>>> fetch,
            Func<IQueryResult<IEnumerable<T>>, bool> checkEmpty,
            Action<TRequest, IQueryResult<IEnumerable<T>>> batchReadyNotify = null)
            where TRequest : Request, IPagedRequest
        {
            var resp = new List<IQueryResult<IEnumerable<T>>>();

            if (!await requests.FetchUntilEmptyAsync(fetch, (request, response) =>
                {
                    resp.Add(response);
                    batchReadyNotify?.Invoke(request, response);
                    return checkEmpty(response) ? AppendResult.Success : AppendResult.EmptyResult;
                }).ConfigureAwait(false))
            {
                resp.Add(new QueryResult<IEnumerable<T>>
                {
                    Exception = new Exception("Запрос не вернул данных")
                });
            }

            return resp;
        }

        /// <summary>
        /// Запуск нескольких запросов с параллельным сбором результата
        /// </summary>
        /// <param name="requests">Запросы</param>
        /// <param name="fetch">Исполнение запроса</param>
        /// <param name="append">Сбор результата</param>
        private static async Task<bool> FetchUntilEmptyAsync<TRequest, T>(
            this IEnumerable<TRequest> requests,
            Func<TRequest, Task<IQueryResult<IEnumerable<T>>>> fetch,
            Func<TRequest, IQueryResult<IEnumerable<T>>, AppendResult> append)
            where TRequest : Request, IPagedRequest
        {
            if (requests == null)
            {
                throw new ArgumentNullException(nameof(requests));
            }

            var result = true;
            try
            {
                using (var cts = new CancellationTokenSource())
                {
                    // Requests run strictly one after another, so the unbounded lazy sequence is
                    // pulled only as far as needed.
                    foreach (var request in requests)
                    {
                        // FirstPage and NextPages always set pageNum, so this guards other
                        // callers.
                        if (!request.pageNum.HasValue)
                        {
                            throw new InvalidOperationException("pageNum must have value");
                        }
                        cts.Token.ThrowIfCancellationRequested();

                        var res = await fetch(request).ConfigureAwait(false);

                        if (res != null && append(request, res) == AppendResult.EmptyResult)
                        {
                            break;
                        }

                        // A null response ends the loop with false. A non-null failed response is
                        // left to append and the predicate.
                        if (res == null)
                        {
                            cts.Cancel();
                            result = false;

                            break;
                        }
                    }
                }
            }
            catch (OperationCanceledException)
            {
            }

            return result;
        }
    }
}
