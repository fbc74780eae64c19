/*
 * Unwraps IQueryResult values in two styles. ValueOrNull logs the failure with the caller's member
 * name and returns null, while ValueOrThrow rethrows the stored Exception. The Task overloads
 * await first and then apply the same rule, and the collection overloads act on the first failed
 * item.
 */
using RennoTra.Log;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace DataHubAdapter
{
    public static class QueryResultExt
    {
        /// <summary>
        /// A null result counts as failed and is logged too. Only a result whose Success is true
        /// returns false.
        /// </summary>
        public static bool Unsuccessful(this IQueryResult result, IAddInLogger logger, [CallerMemberName] string callerName = "")
        {
            if (result?.Success == true)
            {
                return false;
            }

            logger.Error($"{result} ({callerName})");
            return true;
        }


        /// <summary>
        /// Only the first failed item is logged. A null collection, or one with no failure, gives
        /// false.
        /// </summary>
        public static bool Unsuccessful(this IEnumerable<IQueryResult> result, IAddInLogger logger, [CallerMemberName] string callerName = "")
        {
            return result?.FirstOrDefault(v => v.Fail)?.Unsuccessful(logger, callerName) == true;
        }

        /// <summary>
        /// Flattens the values of every result in order. A null collection gives null.
        /// </summary>
        public static IEnumerable<T> Value<T>(this IEnumerable<IQueryResult<IEnumerable<T>>> result)
        {
            return result?.SelectMany(v => v.Value);
        }

        public static IEnumerable<T> Value<T>(this IEnumerable<IQueryResult<T>> result)
        {
            return result?.Select(v => v.Value);
        }

        public static T ValueOrNull<T>(this IQueryResult<T> result, IAddInLogger logger, [CallerMemberName] string callerName = "") where T : class
        {
            return result.Unsuccessful(logger, callerName) ? null : result.Value;
        }

        /// <summary>
        /// Returns null if any item failed; otherwise returns the flattened values.
        /// </summary>
        public static IEnumerable<T> ValueOrNull<T>(this IEnumerable<IQueryResult<IEnumerable<T>>> result, IAddInLogger logger, [CallerMemberName] string callerName = "") where T : class
        {
            return result.Unsuccessful(logger, callerName) ? null : result.Value();
        }

        public static async Task<T> ValueOrNull<T>(this Task<IQueryResult<T>> resultTask, IAddInLogger logger, [CallerMemberName] string callerName = "") where T : class
        {
            var result = await resultTask;

            return result.ValueOrNull(logger, callerName);
        }

        /// <summary>
        /// Fail means Value is null, so the thrown exception is whatever the result stored.
        /// </summary>
        public static T ValueOrThrow<T>(this IQueryResult<T> result)
            where T : class
            => result.Fail ? throw result.Exception : result.Value;

        /// <summary>
        /// The sequence is enumerated twice: once to find a failure and again, lazily, for the
        /// values. A lazy source therefore runs again.
        /// </summary>
        public static IEnumerable<T> ValueOrThrow<T>(this IEnumerable<IQueryResult<IEnumerable<T>>> result, [CallerMemberName] string callerName = "")
            where T : class
        {
            var res = result.FirstOrDefault(v => v.Fail);

            if (res != null)
            {
                throw res.Exception;
            }

            return result.Value();
        }

        public static IEnumerable<T> ValueOrThrow<T>(this IEnumerable<IQueryResult<T>> result, [CallerMemberName] string callerName = "") where T : class
        {
            var res = result.FirstOrDefault(v => v.Fail);

            if (res != null)
            {
                throw res.Exception;
            }

            return result.Select(v => v.Value);
        }

        public static async Task<T> ValueOrThrow<T>(this Task<IQueryResult<T>> resultTask) where T : class
        {
            var result = await resultTask;

            return result.ValueOrThrow();
        }

        public static async Task<IEnumerable<T>> ValueOrThrow<T>(this Task<IEnumerable<IQueryResult<IEnumerable<T>>>> resultTask, [CallerMemberName] string callerName = "") where T : class
        {
            var result = await resultTask;

            return result.ValueOrThrow(callerName);
        }

        public static async Task<IEnumerable<T>> ValueOrThrow<T>(this Task<IEnumerable<IQueryResult<T>>> resultTask, [CallerMemberName] string callerName = "") where T : class
        {
            var result = await resultTask;

            return result.ValueOrThrow(callerName);
        }
    }
}
