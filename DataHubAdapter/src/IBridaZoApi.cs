/*
 * Declares asynchronous calls to a data service. They cover calendar data for the last coupon,
 * zero-coupon curve parameters, client support requests, cached instrument and company selections,
 * risk group parameters and grouped metadata descriptions. Each returns an IQueryResult wrapping
 * its data, and the interface imposes no order between calls.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Efir.DataHub.Models.Models.Info;
using Efir.DataHub.Models.Models.BridaZo;
using Efir.DataHub.Models.Requests.V2.BridaZo;
using RennoTra.Models;

namespace DataHubAdapter
{
    public interface IBridaZoApi
    {
        //Получение календарных данных по последнему купону, дата выплаты нового купона, прогнозы ставки и т.д.
        Task<IQueryResult<IEnumerable<Efir.DataHub.Models.Models.Bond.TimeTableFields>>> CalendarV2Async(
            CalendarRequest request);

        //Расчет параметров кривой бескупонной доходности
        Task<IQueryResult<GCurveOFZResponse>> GCurveAsync(
            GCurveOFZRequest request);
        /// <summary>
        /// Takes a client support request and returns an IQueryResult wrapping an issue record.
        /// </summary>
        Task<IQueryResult<JiraIssue>> AddSupportRequestAsync(ClientSupportRequest request);
        /// <summary>
        /// The token is a nullable CancellationToken that defaults to null, so callers may leave it
        /// out. SelectCompaniesCacheAsync follows the same pattern.
        /// </summary>
        Task<IQueryResult<IEnumerable<FintoolFieldsReduced>>> SelectFintoolCacheAsync(FintoolsCacheRequest request, CancellationToken? token = null);
        Task<IQueryResult<IEnumerable<Efir.DataHub.Models.Models.Risk.FintoolsRiskGroupParams>>> GetRiskParamsAsync(SelectRiskParamCacheRequest request);
        Task<IQueryResult<IEnumerable<EmitentsFieldsReduced>>> SelectCompaniesCacheAsync(EmitentsCacheRequest request, CancellationToken? token = null);
        Task<IQueryResult<IEnumerable<GroupedFieldDescription<MetadataField>>>> GetMetadataAsync(MetadataRequest request);
    }
}
