/*
 * Fetches accrued interest (НКД) data from a remote API for a set of instrument ids, either on one
 * date, up to a period end date, or as floater records over a date range. Each method hands its
 * ids to Prepare100Batch, which builds one request object per batch. AllPagesFetcher.FetchAsync
 * then sends each request through Client.Post with DefaultToken, and ValueOrFail is applied to the
 * fetch result. All three methods default to a null cash-flow calculation date, zero shift days,
 * the default calendar source, a null currency type and rounding on. The floater method alone
 * pages each batch: its requests set pageSize to 300, and FetchAllPages posts one page at a time
 * to "floaters-on-period".
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BondCalculator.AccruedInterest.Models;
using BondCalculator.AccruedInterest.Models.Requests;
using DataHubAdapter.Extensions;
using RennoTra.Models;
using Microsoft.Extensions.Caching.Memory;

namespace DataHubAdapter
{
    /// <inheritdoc />
    /// <summary>
    /// API НКД
    /// </summary>
    public class AccruedInterestApi : BaseAdapter, IAccruedInterestApi
    {
        /// <summary>
        /// Controller name handed to the base adapter. The methods below pass only endpoint names
        /// such as "AccruedInterestOnDate" to Client.Post, so changing this value changes which
        /// controller every call here targets.
        /// </summary>
        internal override string Controller => "AccruedInterest";

        /// <inheritdoc />
        /// <summary>
        /// API НКД
        /// </summary>
        public AccruedInterestApi(IDataHubAdapter adapter, IMemoryCache cache, ICancellationSource cancellation)
            : base(adapter, cache, cancellation) { }

        #region IAccruedInterestApi

        /// <inheritdoc />
        public Task<IQueryResult<IEnumerable<AccruedInterestRecordEx>>> AccruedInterestOnDateAsync(
            IEnumerable<long> fintoolIds,
            DateTime? cashFlowCalcDate = default,
            int shiftDays = default,
            CalendarSource shiftTypeSource = default,
            string typeCurrency = default,
            bool useRounding = true) =>
            AllPagesFetcher.FetchAsync(
                    fintoolIds.Prepare100Batch(
                        batch => new AccruedInterestOnDateRequest
                        {
                            FintoolIds = batch,
                            CashFlowCalcDate = cashFlowCalcDate,
                            ShiftDays = shiftDays,
                            ShiftTypeSource = shiftTypeSource,
                            TypeCurrency = typeCurrency,
                            UseRounding = useRounding
                        }),
                    request => Client.Post<IEnumerable<AccruedInterestRecordEx>>(
                        "AccruedInterestOnDate",
                        DefaultToken,
                        request))
                .ValueOrFail();

        /// <inheritdoc />
        public Task<IQueryResult<IEnumerable<AccruedInterestRecordEx>>> AccruedInterestOnPeriodAsync(
            IEnumerable<long> fintoolIds,
            DateTime endPeriodDate,
            DateTime? cashFlowCalcDate = default,
            int shiftDays = default,
            CalendarSource shiftTypeSource = default,
            string typeCurrency = default,
            bool useRounding = true) =>
            AllPagesFetcher.FetchAsync(
                    fintoolIds.Prepare100Batch(
                        batch => new AccruedInterestOnPeriodRequest
                        {
                            FintoolIds = batch,
                            EndPeriodDate = endPeriodDate,
                            CashFlowCalcDate = cashFlowCalcDate,
                            ShiftDays = shiftDays,
                            ShiftTypeSource = shiftTypeSource,
                            TypeCurrency = typeCurrency,
                            UseRounding = useRounding
                        }),
                    request => Client.Post<IEnumerable<AccruedInterestRecordEx>>(
                        "AccruedInterestOnPeriod",
                        DefaultToken,
                        request))
                .ValueOrFail();

        /// <inheritdoc />
        public Task<IQueryResult<IEnumerable<FloatersOnPeriodRecordEx>>> FloatersOnPeriodAsync(
            IEnumerable<long> fintoolIds,
            DateTime? beginDate = default,
            DateTime? endDate = default,
            DateTime? cashFlowCalcDate = default,
            int shiftDays = default,
            CalendarSource shiftTypeSource = default,
            string typeCurrency = default,
            bool useRounding = true) =>
            AllPagesFetcher.FetchAsync(
                    fintoolIds.Prepare100Batch(
                        batch => new FloatersOnPeriodPagedRequest
                        {
                            FintoolIds = batch,
                            BeginDate = beginDate,
                            EndDate = endDate,
                            CashFlowCalcDate = cashFlowCalcDate,
                            ShiftDays = shiftDays,
                            ShiftTypeSource = shiftTypeSource,
                            TypeCurrency = typeCurrency,
                            UseRounding = useRounding,
                            pageSize = 300
                        }),
                    request => AllPagesFetcher.FetchAllPages(
                        request,
                        page => Client.Post<IEnumerable<FloatersOnPeriodRecordEx>>(
                            "floaters-on-period",
                            DefaultToken,
                            page)))
                .ValueOrFail();

        #endregion
    }
}
