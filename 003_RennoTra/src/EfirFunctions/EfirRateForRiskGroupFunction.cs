/*
 * Excel worksheet function that returns the weight coefficient for a risk group, and for groups 7
 * and 10 and above also for a given instrument. PrepareCall and BaseParamsParser turn the cell
 * arguments into a typed request, then the group number picks the path. Groups below 7 are
 * computed from the group alone. Group 7 loads the instrument's amortisation schedule and computes
 * from its dates and parts. Groups 10 and above map the group and the instrument's percent-risk
 * type to a rate.
 */
using AutoMapper;
using Common;
using DataHubAdapter;
using RennoTra.Models;
using RennoTra.Providers;
using ExcelDna.Integration;
using BridaZo.Common.RateForRiskGroup;
using System;
using System.ComponentModel;
using System.Reflection;
using System.Threading.Tasks;

namespace RennoTra.EfirFunctions
{
    internal class EfirRateForRiskGroupFunction : BaseFunction
    {
        private readonly IRiskProvider _riskProvider;

        private readonly IAmortisationsProvider _amortisationsProvider;
        private readonly IFinToolCache _finToolCache;

        public EfirRateForRiskGroupFunction(FunctionRequirements requirements, IRiskProvider riskProvider, IAmortisationsProvider amortisationsProvider, IFinToolCache finToolCache)
            : base(requirements)
        {
            _riskProvider = riskProvider;
            _amortisationsProvider = amortisationsProvider;
            _finToolCache = finToolCache;
        }
        
        [ExcelFunction(Description = "Весовой коэффициент группы срочности", Category = "EFIR Functions", IsVolatile = false, IsThreadSafe = true)]
        public object EfirRateForRiskGroup(
            [ExcelArgument(Name = "Risk Group", Description = "Группа риска (0-7) или (10-14)")]
            object riskGroup, 
            [ExcelArgument(Name = "Isin", Description = "ISIN или RegCode инструмента")] 
            [DefaultValue(null)]
            string isin, 
            [ExcelArgument(Name = "Calculation Date", Description = "Дата, на которую вычисляется рыночный риск")]
            [DefaultValue(null)]
            object calculationDate,
            [ExcelArgument(Name = "Offer Enable", Description = "(необязательный) Учитывать ли оферту при расчете")] 
            [DefaultValue(false)]
            object offerEnable,
            [ExcelArgument(Name = "Edition", Description = "(необязательный) Положение ЦБ: '387-П', '511-П', '4969-У'")]
            [DefaultValue(null)]
            [AcceptableValues("387-П", "511-П", "4969-У")]
            object edition)
        {
            // Any argument error found while preparing the call is returned to the cell as is.
            var prepared = PrepareCall(MethodBase.GetCurrentMethod(), riskGroup, isin, calculationDate, offerEnable, edition);

            if (prepared.HasError)
            {
                return prepared.Error;
            }

            // An omitted argument or an empty string gives a warning and an empty cell, not an
            // error value.
            if (BaseParamsParser.IsMissing(riskGroup) ||
                riskGroup is string && riskGroup.ToString() == "")
            {
                GenericWarning(prepared, "Аргумент Risk Group не указан");
                return string.Empty;
            }

            if (!BaseParamsParser.TryCreateRequest(prepared, out EfirRateForRiskGroupRequest request))
                return ErrorReport(request);

            // The enum is cast to its number so ranges can be tested; groups 8 and 9 pass the
            // checks below and end in the final error branch.
            var nGroup = (int)request.RiskGroup;

            // Groups below 7 return before the ISIN and date checks, so for them those arguments
            // may be left out.
            if (nGroup < 7)
            {
                return RateForRiskGroupCalculator.GetRateForGroupLess7(request.RiskGroup);
            }

            if (isin.IsNone())
            {
                return GenericError(prepared, "Аргумент ISIN является обязательным для группы риска >= 7.");
            }

            if (!request.CalculationDate.HasValue)
            {
                return GenericError(prepared,
                    "Аргумент Calculation Date является обязательным для групп риска 7 и 10-14.");
            }

            // An ISIN missing from the instrument cache gives a warning and an empty cell, not an
            // error.
            if (!_finToolCache.TryFindItem(isin, out SelectFintoolCacheFieldsEx finTool))
            {
                InvalidInstrumentIdErrorAsWarning(prepared, isin, "Isin");
                return string.Empty;
            }


            if (request.RiskGroup == RiskGroup.Group7)
            {
                return ReturnCall(prepared, request, () =>
                {
                    var reqDate = request.CalculationDate.Value;
                    // The lambda given to ReturnCall is synchronous, so the async fetch runs on a
                    // pool task and .Result blocks until it completes.
                    var amortisationsResult =
                        Task.Run(() =>
                                _amortisationsProvider.GetAmortisationsAsync(isin, reqDate, request.Edition, false, request.OfferEnable))
                            .Result;

                    // The ?. keeps the message valid when the result itself is null.
                    if (amortisationsResult == null || !amortisationsResult.Error.IsNone())
                    {
                        return GenericError(prepared, $"При получении амортизаций возникла ошибка: {amortisationsResult?.Error}");
                    }

                    // No dates, no parts and no error means there is no schedule, which shows as
                    // an empty cell.
                    if (amortisationsResult.Dates == null && amortisationsResult.Parts == null &&
                        amortisationsResult.Error.IsNone())
                    {
                        return string.Empty;
                    }

                    // The base is computed only to warn when it is zero; the group 7 rate is still
                    // computed and returned.
                    var nomalizationBase =
                        RateForRiskGroupCalculator.GetNomalizationBase(
                            (amortisationsResult.Dates, amortisationsResult.Parts), reqDate);

                    if (nomalizationBase == 0)
                    {
                        GenericWarning(prepared, $"База нормализации группы 7 для инструмента {request.Isin} на дату {reqDate} равна нулю.");
                    }

                    return RateForRiskGroupCalculator.GetRateForGroup7((amortisationsResult.Dates, amortisationsResult.Parts),
                        reqDate);
                });
            }
            else if (nGroup >= 10)
            {
                return ReturnCall(prepared, request, () =>
                {
                    // Returns a nullable percent-risk type, and null means the lookup failed.
                    var riskType = _riskProvider.GetRiskAvailability(prepared, isin,
                        request.CalculationDate.Value, "percent", request.Edition);

                    if (!riskType.HasValue)
                        return GenericError(prepared, $"Ошибка при получении применимости процентного риска к инструменту ISIN:'{isin}'");

                    // Null here means the group and risk type have no defined rate, for example a
                    // pairing the calculator does not cover.
                    var rate = RateForRiskGroupCalculator.GetRateByPercentRiskType(request.RiskGroup, riskType.Value);

                    if (rate.HasValue)
                        return rate.Value;

                    return GenericError(prepared, $"Некорректная комбинация группы риска и разновидности процентного риска. ISIN:'{isin}', Group:{nGroup}, Risk:{riskType}");
                });
            }
            else
            {
                return GenericError(prepared, $"Некорректная группа риска: {nGroup}");
            }
        }
        
        /// <summary>
        /// Typed arguments that TryCreateRequest fills from the prepared call; CalculationDate is
        /// nullable because groups below 7 need no date.
        /// </summary>
        private class EfirRateForRiskGroupRequest : ExcelInvokeParams
        {
            public RiskGroup RiskGroup { get; set; }

            public string Isin { get; set; }

            public DateTime? CalculationDate { get; set; }

            public bool OfferEnable { get; set; }

            public string Edition { get; set; }
        }
    }
}
