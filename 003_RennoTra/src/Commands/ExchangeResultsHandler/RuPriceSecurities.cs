/*
 * Lists every RU price security held in the cache, highest version first and then by Russian short
 * name, and returns the result as an already completed task. The columns are all properties of
 * RUPriceSecuritiesFieldsEx except those named in _exclude.
 */
using DataHubAdapter;
using RennoTra.Caches;
using RennoTra.Models;
using System.Linq;
using System.Threading.Tasks;
using System;

namespace RennoTra.Commands.ExchangeResultsHandler
{
    class RuPriceSecurities : IListUpdateCommand
    {
        private readonly IRuPriceSecuritiesCache _ruPriceCache;

        public RuPriceSecurities(IRuPriceSecuritiesCache ruPriceCache)
        {
            _ruPriceCache = ruPriceCache;
        }

        public Task<ListObjectUpdateOptions> GetUpdateOptionsAsync()
        {
            var cached = _ruPriceCache.GetAll()
                .OrderByDescending(v => v.version)
                .ThenBy(v => v.shortname_rus);

            var updateOptions = new ListObjectUpdateOptions(cached)
            {
                Fields = SystemExtensions.ExcludeProperties(typeof(RUPriceSecuritiesFieldsEx), _exclude)
            };

            // Nothing is awaited; Task.FromResult wraps the options that have already been
            // computed.
            return Task.FromResult(updateOptions);
        }

        /// <summary>
        /// These properties are left out of the columns: the counter, the ISIN and NRD codes, and
        /// the request and validation properties. The names come from nameof, so renaming a
        /// property keeps this list in step.
        /// </summary>
        private static readonly string[] _exclude =
        {
            nameof(RUPriceSecuritiesFieldsEx.counter),
            nameof(RUPriceSecuritiesFieldsEx.isin),
            nameof(RUPriceSecuritiesFieldsEx.nrd_code),
            nameof(RUPriceSecuritiesFieldsEx.RequestedCode),
            nameof(RUPriceSecuritiesFieldsEx.RequestedType),
            nameof(RUPriceSecuritiesFieldsEx.RequestedCodeError),
            nameof(RUPriceSecuritiesFieldsEx.FoundType),
            nameof(RUPriceSecuritiesFieldsEx.IsValid)
        };
    }
}
