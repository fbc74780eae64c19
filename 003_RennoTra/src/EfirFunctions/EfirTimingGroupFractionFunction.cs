/*
 * Exposes an Excel function giving the share of an instrument's market risk that falls into a
 * requested timing group from 1 to 15, using its partial amortisation repayments. Arguments are
 * prepared and parsed, the group number is range-checked, and custom instruments answer directly.
 * The identifier is then converted to an ISIN through the fin tool cache. In the async part, the
 * risk-date provider gives the instrument's actual timing group and whether it has amortisations.
 * Without amortisations the answer is 1 or 0. With them, amortisation falling inside the requested
 * group's date window is divided by all amortisation from the calculation date onward.
 */
using System;
using System.ComponentModel;
using System.Reflection;
using Common;
using DataHubAdapter;
using RennoTra.Providers;
using RennoTra.Providers.RiskDate;
using ExcelDna.Integration;
using RennoTra.ElrolorFunctions;

namespace RennoTra.EfirFunctions
{
    class EfirTimingGroupFractionFunction : BaseFunction
    {
        /// <summary>
        /// Supplies the coupon yield, which is passed to the timing-group calculator when it works
        /// out group boundaries.
        /// </summary>
        private readonly ICouponYieldProvider _couponYieldProvider;
        /// <summary>
        /// Gives the actual timing group, its date and the amortisation flag for an instrument.
        /// </summary>
        private readonly IRiskDateProvider _riskDateProvider;
        /// <summary>
        /// Supplies the amortisation schedule that is summed over date windows.
        /// </summary>
        private readonly IAmortisationsProvider _amortisationsProvider;
        /// <summary>
        /// Converts the identifier the user entered into an ISIN before any provider call.
        /// </summary>
        private readonly IFinToolCache _finToolCache;

        public EfirTimingGroupFractionFunction(FunctionRequirements requirements, ICouponYieldProvider couponYieldProvider, IRiskDateProvider riskDateProvider, IAmortisationsProvider amortisationsProvider, IFinToolCache finToolCache) : base(requirements)
        {
            _couponYieldProvider = couponYieldProvider;
            _riskDateProvider = riskDateProvider;
            _amortisationsProvider = amortisationsProvider;
            _finToolCache = finToolCache;
        }

        [ExcelFunction(Description = "Распределение рыночного риска по частичным амортизационным погашениям", Category = "EFIR Functions", IsVolatile = false, IsMacroType = false, IsThreadSafe = true)]
        public object EfirTimingGroupFraction(
            [ExcelArgument(Name = "Isin",
                 Description = "ISIN или RegCode инструмента")]
            object isin,
            [ExcelArgument(Name = "Calculation Date",
                 Description = "Дата, на которую вычисляется рыночный риск")]
            object calculationDate,
            [ExcelArgument(Name = "Position Date",
                 Description = "(необязательный) Предполагаемая дата закрытия позиции по данному инструменту")]
            [DefaultValue(null)]
            object positionDate,
            [ExcelArgument(Name = "Timing Group",
                 Description = "Номер группы срочности (от 1 до 15)")]
            object timingGroup,
            [ExcelArgument(Name = "Offer Enable",
                 Description = "(необязательный, устарел, всегда ЛОЖЬ) Учитывать ли оферту при расчетах")]
            [DefaultValue(false)]
            object offerEnable,
            [ExcelArgument(Name = "Edition",
                 Description = "(необязательный) Положение ЦБ: '387-П', '511-П', '4969-У'")]
            [DefaultValue(null)]
            [AcceptableValues("387-П", "4969-У", "511-П")]
            object edition)
        {
            // Arguments are passed in the same order as the method's parameters.
            CallInfo prepared = PrepareCall(MethodBase.GetCurrentMethod(), isin, calculationDate, positionDate,  timingGroup, offerEnable, edition);
            if (prepared.HasError)
            {
                return prepared.Error;
            }

            if (!BaseParamsParser.TryCreateRequest(prepared, out TimingGroupFractionRequest request))
            {
                return ErrorReport(request);
            }

            // The range is checked after parsing and before any lookup, so 0 or 16 is rejected
            // even for custom instruments.
            if (request.TimingGroup < 1 || request.TimingGroup > 15)
            {
                return GenericError(prepared, "Номер группы срочности должен быть в диапазоне от 1 до 15");
            }

            CustomInstrument customInstrument = CustomInstrumentsProvider.GetCustomInstrument(request.Isin, prepared.Caller);
            if (customInstrument != null)
            {
                return customInstrument.EfirTimingGroupFraction();
            }

            // The ISIN conversion runs after the custom-instrument lookup, so custom instruments
            // are found by the identifier as entered.
            request.Isin = _finToolCache.ConvertToIsin(request.Isin);
            return ReturnCallAsync(prepared, async () =>
            {
                
                TimingGroupResultEx timingGroupResult = await _riskDateProvider.GetDataAsync(new TimingGroupRequest()
                {
                    CallInfo = prepared,
                    Isin = request.Isin,
                    CalculationDate = request.CalculationDate,
                    Edition = request.Edition,
                    PositionDate = request.PositionDate
                });

                // A null result is reported as an error, while a result carrying an error message
                // only empties the cell.
                if (timingGroupResult == null)
                {
                    return GenericError(prepared, "Ошибка при получении данных");
                }

                if (!string.IsNullOrEmpty(timingGroupResult.Error))
                {
                    return string.Empty;
                }

                // The integer group number is parsed into the TimingGroup type, with Fact as the
                // fallback.
                BridaZo.Common.TimingGroup.TimingGroup requestedTimingGroup =
                    request.TimingGroup.Parse(BridaZo.Common.TimingGroup.TimingGroup.Fact);
                BridaZo.Common.TimingGroup.TimingGroup factTimingGroup = timingGroupResult.TimingGroup;
                // Without amortisations the whole risk sits in the actual group: if the actual
                // group is 5, requesting 5 gives 1 and requesting 4 gives 0.
                if (!timingGroupResult.HasAmortisations)
                {
                    return requestedTimingGroup == factTimingGroup ? 1 : 0;
                }

                DateTime? date = timingGroupResult.Date;
                // The amortisation split needs both a date and a positive actual group; otherwise
                // the cell is left empty.
                if (!date.HasValue || timingGroupResult.TimingGroup <= 0)
                {
                    return string.Empty;
                }

                AmortisationsProvider.AmortisationsResult amortisations =
                    await _amortisationsProvider.GetAmortisationsAsync(request.Isin, request.CalculationDate, request.Edition, true);
                if (amortisations == null)
                {
                    return string.Empty;
                }

                // The total amortisation from the calculation date onward is the denominator. A
                // zero total returns 0 directly, which avoids dividing by zero.
                decimal marketRisk = amortisations.AmortisationInPeriod(request.CalculationDate, DateTime.MaxValue);
                if (marketRisk == decimal.Zero)
                {
                    return decimal.Zero;
                }

                // The coupon yield may be null and is passed as is to the boundary calculations.
                decimal? couponYield = _couponYieldProvider.GetCouponYield(request.Isin, request.CalculationDate, request.Edition);
                BridaZo.Common.TimingGroup.TimingGroupCalculator timingGroupCalculator = new BridaZo.Common.TimingGroup.TimingGroupCalculator(ActualDaysInMonth);
                decimal fraction = decimal.Zero;
                // For a group earlier than the actual one, only amortisation inside that group's
                // start-to-end window counts. For example, 30 out of a total of 100 gives 0.3.
                if (requestedTimingGroup < factTimingGroup)
                {
                    DateTime startDate = timingGroupCalculator.StartOfTimingGroup(request.CalculationDate,
                        requestedTimingGroup, couponYield);
                    DateTime endDate =
                        timingGroupCalculator.EndOfTimingGroup(request.CalculationDate, requestedTimingGroup, couponYield);
                    fraction = amortisations.AmortisationInPeriod(startDate, endDate)/marketRisk;
                }
                else if (requestedTimingGroup == factTimingGroup)
                {
                    // The actual group takes everything from its start onward, so later repayments
                    // are counted here and not in any later group.
                    DateTime startDate = timingGroupCalculator.StartOfTimingGroup(request.CalculationDate,
                        requestedTimingGroup, couponYield);
                    fraction = amortisations.AmortisationInPeriod(startDate, DateTime.MaxValue) / marketRisk;
                }

                // A requested group later than the actual one keeps the initial zero.
                return fraction;
            });
        }

        /// <summary>
        /// Typed arguments filled by TryCreateRequest. PositionDate is nullable because the
        /// argument is optional, and Isin is overwritten with the converted ISIN before the async
        /// part.
        /// </summary>
        internal class TimingGroupFractionRequest : ExcelInvokeParams
        {
            public string Isin { get; set; }
            public DateTime CalculationDate { get; set; }
            public DateTime? PositionDate { get; set; }
            public int TimingGroup { get; set; }
            public bool? OfferEnable { get; set; }
            public string Edition { get; set; }
        }
    }
}
