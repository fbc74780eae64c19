/*
 * Fetches bond yield records from the archive API, either one record for a request built from an
 * Excel call or a batch for typed instrument codes. TryCreateRequest parses the call and looks the
 * ISIN up in the financial-instrument cache to fill the issuer id; an unknown ISIN adds a warning
 * instead of failing. GetDataAsync then sends one request and keeps only its first row.
 * GetYieldsAsync sends one request per code and stamps each result with the code and type that
 * were asked for. WarmupCache runs the single-request path, but only for instruments found in the
 * cache.
 */
using Common;
using DataHubAdapter;
using Efir.DataHub.Models.Models.Info;
using Efir.DataHub.Models.Requests.V2.Archive;
using RennoTra.Caches;
using RennoTra.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace RennoTra.Providers
{
    public class EfirYieldsRequest : ExcelInvokeParams
    {
        public string Isin { get; set; }
        public DateTime Date { get; set; }
        public string[] Fields { get; set; }
        /// <summary>
        /// Not set by callers outside this assembly; TryCreateRequest and WarmupCache fill IssId,
        /// and a null Mode means Calculated when the request is sent.
        /// </summary>
        internal long? IssId { get; set; }
        internal BondYieldsMode? Mode { get; set; }
    }

    public class EfirYieldsProvider : IElrolorYieldsProvider
    {
        private readonly IArchiveApi _archiveApi;
        private readonly IFinToolCache _finToolCache;

        public EfirYieldsProvider(IArchiveApi archiveApi, IFinToolCache finToolCache)
        {
            _archiveApi = archiveApi;
            _finToolCache = finToolCache;
        }

        public async Task<BondYieldsFieldsEx> GetDataAsync(EfirYieldsRequest request)
        {
            var bondyieldsRequest = new BondYieldsRequest()
            {
                isin = request.Isin,
                issId = request.IssId,
                date = request.Date,
                mode = (int)(request.Mode ?? BondYieldsMode.Calculated)
            };

            var result = await _archiveApi.BondYieldsAsync(bondyieldsRequest);
            var tbl = result.Value;
            // Only the first row of the returned table is used, so a null value or an empty table
            // gives a null result.
            var df = tbl?.FirstOrDefault();

            return df;
        }

        public async Task<IEnumerable<BondYieldsFieldsEx>> GetYieldsAsync(TypedId[] instrumenCodes, DateTime date)
        {
            // Each code becomes its own request in Calculated mode, so a repeated Id is fetched
            // once per occurrence.
            var requests = instrumenCodes.Select(id => new BondYieldsRequest { isin = id.Id, date = date, mode = (int)BondYieldsMode.Calculated });

            // Codes sharing an Id but differing in Type collapse to one entry holding the greatest
            // Type, and every response for that Id is labelled with it.
            var typesMap = instrumenCodes
                .GroupBy(v => v.Id)
                .ToDictionary(v => v.Key, v => v.Max(t => t.Type));

            var responses = await requests.FetchAsync(request => _archiveApi.BondYieldsAsync(request));

            return responses
                .Select(v =>
                {
                    // Select is deferred, so a failed response throws only when the caller
                    // enumerates the result, not inside this method.
                    if (v.Fail)
                        throw v.Exception;

                    var request = (BondYieldsRequest)v.Request;
                    // An empty or null response still yields a blank record, so every requested
                    // code appears in the output with its code and type.
                    var result = v.Value?.FirstOrDefault() ?? new BondYieldsFieldsEx();
                    result.RequestedCode = request.isin;
                    result.RequestedType = typesMap.GetValueOrDefault(request.isin);
                    return result;
                });
        }

        public bool TryCreateRequest(CallInfo call, out EfirYieldsRequest request)
        {
            if (!BaseParamsParser.TryCreateRequest(call, out request))
                return false;

            if (!_finToolCache.TryFindItem(request.Isin, out var fintool))
                request.Warnings.Add(BaseParamsParser.InvalidInstrumentId(request.Isin));

            // An id_iss of 0 is treated as absent, and a cache miss also leaves IssId null while
            // the request still goes ahead.
            request.IssId = fintool?.id_iss == 0  ? null : fintool?.id_iss;
            return true;
        }

        public Task<BondYieldsFieldsEx> WarmupCache(string id, DateTime date, BondYieldsMode? mode = null)
        {
            // Unknown ids return an already completed null result without calling the API.
            if (!_finToolCache.TryFindItem(id, out var fintool))
                return Task.FromResult((BondYieldsFieldsEx)null);

            var req = new EfirYieldsRequest { Isin = id, Date = date, IssId = fintool.id_iss== 0?null : fintool.id_iss, Mode = mode };
            return GetDataAsync(req);
        }
    }
}
