/*
 * Works out a security's timing group, its risk date and its group name for a calculation date and
 * edition, and caches each result under a key built from the request. GetDataAsync returns a
 * cached result if one exists. Otherwise it checks percent-risk availability and coupon yield,
 * then calls ConvertDateToGroupAsync. That method loads the instrument, its risk parameters,
 * amortisations, an adjusted maturity date and the server-side risk date. It uses the server
 * answer directly for two rules, and for any other rule it computes the group locally with
 * TimingGroupCalculator.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Common;
using DataHubAdapter;
using Efir.DataHub.Models;
using Efir.DataHub.Models.Models.Bond;
using Efir.DataHub.Models.Models.Risk;
using Efir.DataHub.Models.Requests.V2;
using Efir.DataHub.Models.Requests.V2.Risk;
using RennoTra.Caches;
using RennoTra.EfirFunctions;
using RennoTra.ElrolorFunctions;
using RennoTra.Log;
using RennoTra.Models;
using RennoTra.Providers;
using RennoTra.Providers.RiskDate;
using BridaZo.Common;
using BridaZo.Common.RateForRiskGroup;
using BridaZo.Common.TimingGroup;
using RiskDateResult = BridaZo.Common.TimingGroup.TimingGroupResult;

namespace RennoTra.ComApi.Providers
{
    public class RiskDateProvider : IRiskDateProvider
    {
        /// <summary>
        /// Operation codes a CALL event must carry for GetMaturityEvent to pick it; they match the
        /// cases handled in the switch of GetMaturityDateAsync.
        /// </summary>
        private static readonly HashSet<string> _mtyTypes = new HashSet<string> { "O", "V", "N", "A", "M", "C", "L" }.ToHashSetInvariant();

        private readonly ICouponYieldProvider _couponYieldProvider;
        private readonly IRiskApi _riskApi;
        private readonly IRiskProvider _riskProvider;
        private readonly IMemoryCache _cache;
        private readonly IAmortisationsProvider _amortisationsProvider;
        private readonly IFinToolCache _fintoolCache;
        private readonly ICalendarProvider _calendarProvider;
        private readonly IRiskGroupParamsProvider _riskGroupParamsProvider;
        private readonly IAppSettings _settings;
        private readonly IResourceFieldsProvider _resourceProvider;
        private readonly IAddInLogger _logger;

        /// <summary>
        /// Resource type read through _resourceProvider, which supplies the decision dates used by
        /// GetCalculatedDate.
        /// </summary>
        private class CBDecisions : List<DateTime?> { }

        public RiskDateProvider(
            ICouponYieldProvider couponYieldProvider,
            IRiskApi riskApi,
            IRiskProvider riskProvider,
            IMemoryCache cache,
            IAmortisationsProvider amortisationsProvider,
            IFinToolCache fintoolCache,
            ICalendarProvider calendarProvider,
            IRiskGroupParamsProvider riskGroupParamsProvider,
            IAppSettings settings,
            IResourceFieldsProvider resourceProvider,
            IAddInLogger logger)
        {
            _couponYieldProvider = couponYieldProvider;
            _riskApi = riskApi;
            _riskProvider = riskProvider;
            _cache = cache;
            _amortisationsProvider = amortisationsProvider;
            _fintoolCache = fintoolCache;
            _calendarProvider = calendarProvider;
            _riskGroupParamsProvider = riskGroupParamsProvider;
            _settings = settings;
            _resourceProvider = resourceProvider;
            _logger = logger;
        }
        /// <summary>
        /// The cache is checked before any calculation. On a hit, the cached error is copied back
        /// onto the call so the caller sees the same error as on the first run.
        /// </summary>
        public async Task<TimingGroupResultEx> GetDataAsync(TimingGroupRequest request)
        {
            var key = MakeCacheKey(request.Isin, request.CalculationDate, request.PositionDate, request.Edition);

            if (_cache[key] is TimingGroupResultEx cachedResult)
            {
                if (!cachedResult.Error.IsNone())
                    request.CallInfo.SetError(cachedResult.Error);
                return cachedResult;
            }

            // A null calculation result is replaced with an empty result, so a value is always
            // cached and returned. The stored error is taken from the request, not from the
            // calculation.
            var result = (await CalculateAsync()) ?? new TimingGroupResultEx();
            result.Error = request.Error;
            _cache.Add(key, new QueryResult<TimingGroupResultEx>(result));

            return result;

            // The local function captures the request. An empty ISIN short-circuits to an empty
            // result without calling any provider.
            Task<TimingGroupResultEx> CalculateAsync()
            {
                if (request.Isin.IsNone())
                    return Task.FromResult(new TimingGroupResultEx());

                // Percent risk counts as present for any availability other than noTyping.
                var charge = _riskProvider.GetRiskAvailability(request.CallInfo, request.Isin, request.CalculationDate, "percent", request.Edition) != PercentRiskType.noTyping;
                var couponYield = _couponYieldProvider.GetCouponYield(request.Isin, request.CalculationDate, request.Edition);

                return ConvertDateToGroupAsync(charge, request, couponYield);
            }
        }

        public bool TryCreateRequest(CallInfo call, out TimingGroupRequest request)
        {
            return BaseParamsParser.TryCreateRequest(call, out request);
        }

        /// <summary>
        /// The three lookups after the instrument and parameter fetch run concurrently and are
        /// awaited together. If the server response uses rule AVERAGE_FLOATINGRATE or MBD_CBRF, it
        /// wins; otherwise the group is computed locally.
        /// </summary>
        private async Task<TimingGroupResultEx> ConvertDateToGroupAsync(
            bool hasPercentRisk,
            TimingGroupRequest request,
            decimal? couponYield,
            string error = null)
        {
            // The instrument is null when the ISIN is not in the cache; later steps then use the
            // ISIN or null-propagated values.
            var fintool = _fintoolCache.FindItems(new[] { request.Isin }.ToTypedIds()).Item1.Values.FirstOrDefault();
            var riskDateParams = await GetRiskDateParamsAsync(request, fintool);

            var getAmortizationsTask = GetAmortizationsAsync(request);
            var getMaturityTask = GetMaturityDateAsync(fintool, request.CalculationDate, riskDateParams?.IssueMty);
            var riskDateTask = _riskApi.RiskDateAsync(new RiskDateRequest
            {
                isin = request.Isin,
                date = request.CalculationDate,
                offerEnable = request.OfferEnable,
                edition = request.Edition
            });

            await Task.WhenAll(getAmortizationsTask, getMaturityTask, riskDateTask);

            // ValueOrNull gives null for a failed response, which falls through to the local
            // calculation.
            var dateResponse = riskDateTask.Result.ValueOrNull(_logger);
            if (dateResponse != null)
            {
                if (dateResponse.Rule == "AVERAGE_FLOATINGRATE" || dateResponse.Rule == "MBD_CBRF")
                {
                    return new TimingGroupResultEx
                    {
                        Date = dateResponse.Date,
                        HasAmortisations = dateResponse.HasAmortisations,
                        Rule = dateResponse.GetRuleValue(),
                        GroupName = dateResponse.TimingGroupName,
                        TimingGroup = (TimingGroup)(dateResponse.TimingGroupId ?? -1),
                        CouponYield = couponYield,
                        Error = error ?? dateResponse.Error
                    };
                }
            }

            var repRepurchaseDate = getMaturityTask.Result;
            // Whole days from calculation date to the adjusted maturity; for example, a maturity
            // 90 days after the calculation date gives 90. A null maturity leaves this null.
            var daysToMaturity = repRepurchaseDate == null ? (int?)null : Convert.ToInt32((repRepurchaseDate.Value - request.CalculationDate).TotalDays);

            var timingGroupCalc = new TimingGroupCalculator(_settings.ActualDaysInMonth);
            var result = timingGroupCalc.GetTimingGroupResult(
                hasPercentRisk,
                request.CalculationDate,
                request.PositionDate,
                getAmortizationsTask.Result,
                couponYield,
                daysToMaturity,
                riskDateParams?.IssueRate,
                riskDateParams?.IssueDivid,
                riskDateParams?.TMin,
                fintool?.coupontype);

            return new TimingGroupResultEx
            {
                Date = GetCalculatedDate(fintool, result),
                HasAmortisations = result.HasAmortisations,
                Rule = result.Rule,
                GroupName = GetGroupName(hasPercentRisk, result, couponYield),
                TimingGroup = result.TimingGroup,
                CouponYield = couponYield,
                Error = error
            };

            // For bonds flagged by IsKobrBond that have an end maturity date, the date becomes the
            // earlier of that maturity and the first decision date, in list order, that is on or
            // after the calculation date. Other bonds keep the calculator's date.
            DateTime? GetCalculatedDate(SelectFintoolCacheFieldsEx bond, RiskDateResult _result)
            {
                if (!bond.IsKobrBond() || !bond.endmtydate.HasValue)
                    return _result.Date;

                var cbDecision = _resourceProvider.GetObject<CBDecisions>()
                    .FirstOrDefault(v => v >= request.CalculationDate);
                if (cbDecision != null)
                    return MinDate(cbDecision.Value, bond.endmtydate.Value);

                return _result.Date;
            }

            string GetGroupName(bool percentRisk, RiskDateResult _result, decimal? yieldValue)
            {
                // No percent risk is reported either when availability is absent or when the
                // calculator returns the default group together with a coupon yield of exactly -1;
                // otherwise the name comes from the group and yield.
                var noPercentRisk = !percentRisk || (_result.TimingGroup == default(TimingGroup) && yieldValue == -1m);
                return noPercentRisk ? TimingGroupName.NoPercentRisk : _result.TimingGroup.GetName(yieldValue);
            }
        }

        /// <summary>
        /// Returns null for non-bonds or when no calendar is returned. The full maturity is
        /// calcDate plus IssueMty days when IssueMty is positive (for example, 30 gives calcDate +
        /// 30 days), else the instrument's end maturity date.
        /// </summary>
        private async Task<DateTime?> GetMaturityDateAsync(SelectFintoolCacheFieldsEx fintool, DateTime calcDate, int? issueMty)
        {
            if (!fintool.IsBond())
                return null;

            var calendarResponse = await _calendarProvider.GetCalendarAsync(
                (long)fintool.fintoolid,
                new[] { "CPN", "MTY", "CALL" });
            if (calendarResponse == null)
                return null;

            var fullMaturityDate = issueMty > 0 ? calcDate.AddDays(issueMty.Value) : fintool.endmtydate;

            var lastCouponEvent = calendarResponse.TimeTableFields.LastOrDefault(item => item.EventType == "CPN");

            // When the full maturity is on or after the last coupon, it is returned as is. A null
            // full maturity makes this comparison false and continues.
            if (lastCouponEvent == null || fullMaturityDate >= lastCouponEvent.EventDate)
                return fullMaturityDate;

            // The last coupon date is substituted only when a matching CALL event exists and its
            // date condition holds for the calculation date; every other path returns the full
            // maturity.
            var maturityEvent = GetMaturityEvent(calendarResponse.TimeTableFields);
            if (maturityEvent == null)
                return fullMaturityDate;

            switch (maturityEvent.TypeOperation)
            {
                case "A":
                case "O":
                case "V":
                    if (maturityEvent.RateDate < calcDate && calcDate <= fullMaturityDate)
                        return lastCouponEvent.EventDate;
                    break;
                case "N":
                    // Both dates must be present; the earlier of them must precede the calculation
                    // date.
                    if (maturityEvent.RateDate != null && maturityEvent.FixDate != null)
                        if (MinDate(maturityEvent.RateDate.Value, maturityEvent.FixDate.Value) < calcDate
                            && calcDate <= fullMaturityDate)
                        {
                            return lastCouponEvent.EventDate;
                        }
                    break;
                case "M":
                case "C":
                case "L":
                    // Here the calculation date only has to be on or before the event's RateDate.
                    if (calcDate <= maturityEvent.RateDate)
                        return lastCouponEvent.EventDate;
                    break;
            }

            return fullMaturityDate;
        }

        private static DateTime MinDate(DateTime first, DateTime second) => first <= second ? first : second;

        /// <summary>
        /// Takes the last MTY event of type OM or CM, then the first CALL event on the same date
        /// whose type is in _mtyTypes. Null means either event is missing.
        /// </summary>
        private static TimeTableFields GetMaturityEvent(IEnumerable<TimeTableFields> calendar)
        {
            var fullMaturity = calendar.LastOrDefault(e =>
                e.EventType == "MTY" &&
                (e.TypeOperation == "OM" || e.TypeOperation == "CM"));
            if (fullMaturity == null)
                return null;

            var rate = calendar.FirstOrDefault(e =>
                e.EventDate == fullMaturity.EventDate &&
                e.EventType == "CALL" &&
                _mtyTypes.Contains(e.TypeOperation));
            if (rate == null)
                return null;

            return rate;
        }

        /// <summary>
        /// Dates are formatted with their default string form, and a null position date leaves an
        /// empty segment, so requests differing only in those produce different keys.
        /// </summary>
        private static string MakeCacheKey(string isin, DateTime calculationDate, DateTime? positionDate, string edition)
            => $"{nameof(RiskDateProvider)}_{isin}_{calculationDate}_{positionDate}_{edition}";

        private async Task<RiskDateParams> GetRiskDateParamsAsync(TimingGroupRequest request, SelectFintoolCacheFieldsEx fintool)
        {
            // The lookup uses the instrument id when the instrument is known, else the ISIN.
            var id = fintool != null ? new TypedId(fintool.fintoolid, "FINTOOLID") : new TypedId(request.Isin);
            var paramsResult = await _riskGroupParamsProvider.GetRiskParamsAsync(new[] { id }, request.CalculationDate, new[] { "ISSUERATE", "ISSUEDIVID", "ISSUEMTY", "T_MIN" }, false, request.Edition, false);
            var resultValues = paramsResult.Item1;
            // Returns null when no parameters come back; callers use null-conditional access. Each
            // parameter missing from a non-empty result parses to null.
            if (!resultValues.HasAny())
                return null;

            return new RiskDateParams
            {
                IssueRate = BaseParamsParser.Parse<int?>(resultValues.FirstOrDefault(p => p.Name == "ISSUERATE")?.Value, null),
                IssueDivid = BaseParamsParser.Parse<int?>(resultValues.FirstOrDefault(p => p.Name == "ISSUEDIVID")?.Value, null),
                IssueMty = BaseParamsParser.Parse<int?>(resultValues.FirstOrDefault(p => p.Name == "ISSUEMTY")?.Value, null),
                TMin = BaseParamsParser.Parse<DateTime?>(resultValues.FirstOrDefault(p => p.Name == "T_MIN")?.Value, null)
            };
        }

        private async Task<List<DateTime>> GetAmortizationsAsync(TimingGroupRequest request)
        {
            var amortisationsResult = await _amortisationsProvider.GetAmortisationsAsync(request.Isin, request.CalculationDate, request.Edition, true);
            // Null when the amortisations provider returns nothing.
            return amortisationsResult?.Dates;
        }

        private class RiskDateParams
        {
            public int? IssueRate { get; set; }
            public int? IssueDivid { get; set; }
            public int? IssueMty { get; set; }
            public DateTime? TMin { get; set; }
        }
    }
}
