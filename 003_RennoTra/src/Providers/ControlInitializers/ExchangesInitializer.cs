/*
 * Exposes the exchange tree as a lookup cache, fetched from the trading instruments provider the
 * first time Cache is read.
 */
using System;
using System.Threading.Tasks;
using RennoTra.Caches;
using RennoTra.Models;

namespace RennoTra.Providers.ControlInitializers
{
    class ExchangesInitializer : IExchangesInitializer
    {
        private readonly Lazy<IVeryLightCache<ITreeRecord>> _cache;

        /// <summary>
        /// Task.Run with a blocking GetResult makes the async fetch synchronous inside the Lazy
        /// factory, so the first reader of Cache waits for it.
        /// </summary>
        public ExchangesInitializer(ITradingInstrumentsProvider provider) =>
            _cache = new Lazy<IVeryLightCache<ITreeRecord>>(() =>
                SimpleCacheFactory.CreateExchangeTreeCache(
                    Task.Run(async () => await provider.GetExchangeTreeAsync()).GetAwaiter().GetResult()));

        public IVeryLightCache<ITreeRecord> Cache => _cache.Value;
    }
}
