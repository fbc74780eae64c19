/*
 * Adapter for the System controller. It posts Excel add-in statistics and telemetry, and downloads
 * content from absolute URLs, always through the shared client with the default token.
 */
using RennoTra.Models;
using Efir.DataHub.Models.Requests.V2.System;
using System;
using System.IO;
using System.Threading.Tasks;

namespace DataHubAdapter
{
    public class SystemApi : BaseAdapter, ISystemApi
    {
        internal override string Controller { get { return "System"; } }

        public SystemApi(IDataHubAdapter adapter,
                        IMemoryCache cache,
                        ICancellationSource cancellation) : base(adapter, cache, cancellation)
        {
        }

        /// <summary>
        /// Reports false where the base adapter asks whether a logon is needed.
        /// </summary>
        internal override bool NeedsLogon => false;

        /// <summary>
        /// Copies Os and Info from statistics into the request, so a null statistics argument
        /// throws before anything is posted.
        /// </summary>
        public async Task<IQueryResult<string>> PostExcelStatistics(EnvironmentInfo statistics, string login) =>
            await Client.Post<string>("statistics", DefaultToken, new StatisticsExcelAddinRequest
            {
                Login = login,
                Os = statistics.Os,
                Info = statistics.Info
            });

        public Task<IQueryResult<Stream>> DownloadAsync(Uri templatesUri) =>
            Client.GetUrl<Stream>(templatesUri.ToString(), DefaultToken);

        /// <summary>
        /// Only DataHubServerException is caught and turned into a failed QueryResult; any other
        /// exception still propagates. DownloadAsync has no such catch.
        /// </summary>
        public async Task<IQueryResult<string>> DownloadJsonAsync(Uri uri)
        {
            try
            {
                return await Client.GetUrl<string>(uri.ToString(), DefaultToken);
            }
            catch (DataHubServerException ex)
            {
                return new QueryResult<string>(ex);
            }
        }

        /// <summary>
        /// The array is sent as given in one request; no splitting or filtering happens here.
        /// </summary>
        public Task<IQueryResult<object>> TelemeryAsync(TelemetryItem[] telemetryItems) =>
            Client.Post<object>("telemetry", DefaultToken, new TelemetryRequest()
            {
                TelemetryItems = telemetryItems
            });

    }
}
