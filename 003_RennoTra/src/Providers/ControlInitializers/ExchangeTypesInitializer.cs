/*
 * Exposes the instrument type tree as a lookup cache, fetched from the trading instruments
 * provider the first time Cache is read.
 */
using System;
using System.Threading.Tasks;
using RennoTra.Caches;
using RennoTra.Models;

namespace RennoTra.Providers.ControlInitializers
{
    class ExchangeTypesInitializer : IExchangeTypesInitializer
    {
        private readonly Lazy<IVeryLightCache<ITreeRecord>> _cache;

        /// <summary>
        /// Task.Run with a blocking GetResult makes the async fetch synchronous inside the Lazy
        /// factory, so the first reader of Cache waits for it.
        /// </summary>
        public ExchangeTypesInitializer(ITradingInstrumentsProvider provider) =>
            _cache = new Lazy<IVeryLightCache<ITreeRecord>>(() =>
                SimpleCacheFactory.CreateTypeTreeCache(
                    Task.Run(async () => await provider.GetTypeTreeAsync()).GetAwaiter().GetResult()));

        public IVeryLightCache<ITreeRecord> Cache => _cache.Value;
    }
}
