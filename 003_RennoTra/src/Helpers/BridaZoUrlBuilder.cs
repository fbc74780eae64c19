/*
 * Builds a link into the BridaZo web pages for an instrument code. It fetches a session token,
 * looks the code up in the fin-tool cache taken from Container, and resolves a "type/id" path
 * against the base URI. If the code is not in the cache, it falls back to the base address with
 * only the token.
 */
using DataHubAdapter;
using RennoTra.Caches;
using RennoTra.Models;
using System;
using System.Threading.Tasks;

namespace RennoTra.Helpers
{
    class BridaZoUrlBuilder
    {
        private readonly Uri _baseUri;
        private readonly IClientAdapter _session;

        public BridaZoUrlBuilder(Uri baseUri, IClientAdapter session)
        {
            this._baseUri = baseUri;
            this._session = session;
        }

        /// <summary>
        /// формирует uri для перехода на инструмент с поиском по code
        /// </summary>
        public async Task<Uri> GetBridaZoUriForInstrumentAsync(string code)
        {
            // The token is fetched before the lookup, so the fallback link carries it too;
            // EscapeDataString percent-encodes characters such as + and / so they survive in the
            // query.
            string token = await _session.GetValidTokenAsync();
            var fintoolCache = Container.Resolve<IFinToolCache>();
            if (!fintoolCache.TryFindItem(code, out SelectFintoolCacheFieldsEx fintool))
            {
                return new Uri(this._baseUri, $"?token={Uri.EscapeDataString(token)}");
            }

            string fintool_type = fintool.GetBridaZoFintoolType();
            long? fintoolid = fintool.fintoolid;

            // Example: type "X" and id 42 give "X/42?token=…". Standard relative resolution
            // replaces the last path segment of _baseUri unless that URI ends with a slash.
            var relativeAddress = $"{fintool_type}/{fintoolid}?token={Uri.EscapeDataString(token)}";
            return new Uri(this._baseUri, relativeAddress);
        }
    }
}
