/*
 * Runs an async body over a sequence with up to dop concurrent workers, one per partition, and
 * completes when all of them have finished; an empty sequence completes at once.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace System
{
    public static class ParallelExtensions
    {
        public static Task ForEachAsync<T>(this IEnumerable<T> list, Func<T, CancellationToken, Task<bool>> body, CancellationToken token = default, int dop = 4)
        {
            return list.HasNothing()
                ? Task.CompletedTask
                : Task.WhenAll(
                    from partition in Partitioner.Create(list).GetPartitions(dop)
                    select Task.Run(async () =>
                    {
                        // A token cancelled before a worker starts ends that worker quietly;
                        // cancellation later throws OperationCanceledException from the loop.
                        if (token.IsCancellationRequested)
                            return;
                        using (partition)
                        {
                            while (partition.MoveNext())
                            {
                                token.ThrowIfCancellationRequested();
                                // A false result stops only this worker; the others keep going.
                                if (!await body(partition.Current, token))
                                    return;
                            }

                        }
                    }, token));
        }
    }
}
