/*
 * Serves reference parameter calls for a single instrument from the fintool cache.
 * TryCreateRequest parses the call and then checks the user's subscription privilege. GetData then
 * finds the instrument and returns its requested fields in one row or one column. The request's
 * DisplayMode setter keeps the inherited Orientation in step with the chosen mode.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Common;
using Common.TableExtensions;
using DataHubAdapter;
using RennoTra.Caches;
using RennoTra.Log;
using RennoTra.Models;

namespace RennoTra.Providers
{
    public class ReferenceParamsRequest : ExcelInvokeParams
    {
        private ReferenceParamsProvider.DisplayMode _displayMode;

        public string Id { get; set; }

        public string[] Fields { get; set; }

        public ReferenceParamsProvider.DisplayMode DisplayMode
        {
            get => _displayMode;
            set
            {
                _displayMode = value;
                // Row gives horizontal, while Column and Array both give vertical here; GetData
                // refines Array further.
                Orientation = value == ReferenceParamsProvider.DisplayMode.Row ? global::Common.TableExtensions.Orientation.Horizontal : global::Common.TableExtensions.Orientation.Vertical;
            }
        }
    }

    public class ReferenceParamsProvider : IReferenceParamsProvider
    {
        private readonly IFinToolCache _finToolCache;
        private readonly IBridaZoApi _bridaZoApi;
        private readonly ISubscriptionProvider _subscriptionProvider;
        private readonly IAddInLogger _logger;

        public ReferenceParamsProvider(IBridaZoApi bridaZoApi, IFinToolCache finToolCache,
            ISubscriptionProvider subscriptionProvider, IAddInLogger logger)
        {
            _bridaZoApi = bridaZoApi;
            _finToolCache = finToolCache;
            _subscriptionProvider = subscriptionProvider;
            _logger = logger;
        }

        public ITableDefinition GetData(ReferenceParamsRequest request)
        {
            // Looks the id up with no id type. A miss records an invalid-instrument error and
            // returns null.
            if (!_finToolCache.TryFindItem(new TypedId(request.Id), out var val))
            {
                request.SetGenericError(BaseParamsParser.InvalidInstrumentId(request.Id));
                return null;
            }

            // && binds tighter than ||, so this means Row, or Array whose output sits in a single
            // row (OutCellRow equals RowLast). An Array spilling down several rows stays vertical.
            var isSingleRow = request.DisplayMode == ReferenceParamsProvider.DisplayMode.Row ||
                              request.DisplayMode == ReferenceParamsProvider.DisplayMode.Array &&
                              request.OutCellRow == request.RowLast;
            return new TableDefinition<FintoolFieldsReduced>(new[] { val.Item2 })
            {
                Fields = request.Fields,
                Orientation = isSingleRow ? Orientation.Horizontal : Orientation.Vertical,
            };
        }

        public bool TryCreateRequest(CallInfo call, out ReferenceParamsRequest request)
        {
            var init = BaseParamsParser.TryCreateRequest(call, out request);
            if (!init)
            {
                return false;
            }

            // Blocks the calling thread until the async privilege check completes. Task.Run runs
            // it on the thread pool, so its continuation does not need the caller's
            // synchronisation context. Without the privilege, Error gets a fixed message and the
            // request is rejected.
            if (Task.Run(async () => await _subscriptionProvider.HasPrivilegeToViewReferenceDataAsync()).Result == false)
            {
                request.Error =
                    "Отсутствует подписка на справочник глобальных инструментов. Обратитесь в службу поддержки.";

                return false;
            }

            return true;
        }

        public enum DisplayMode
        {
            Column,
            Row,
            Array
        }
    }
}
