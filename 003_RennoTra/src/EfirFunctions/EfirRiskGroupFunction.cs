/*
 * Excel worksheet function that returns an instrument's risk group for market-risk calculation,
 * plus a helper that fills a memory cache with risk-group results. The function first checks for
 * an ISIN. Custom instruments answer directly; other codes are validated, and when percent risk is
 * of type Yield the cell is left empty. Otherwise the risk service's RiskGroupAsync is called with
 * the chosen regulation editions. PutToCache builds, for one row of market-risk data, the
 * RiskGroupAsync and RiskGroupRuleAsync responses for funding flags 0 and 1. It stores them under
 * keys made from the RiskApi method name and the request.
 */
using AutoMapper;
using Common;
using System;
using System.ComponentModel;
using System.Reflection;
using DataHubAdapter;
using DataHubAdapter.GenericAdapters;
using RennoTra.Caches;
using RennoTra.Models;
using RennoTra.Providers;
using ExcelDna.Integration;
using Efir.DataHub.Models.Models.Risk;
using Efir.DataHub.Models.Requests.V2.Risk;
using NetOffice.ExcelApi;
using BridaZo.Common.RateForRiskGroup;

namespace RennoTra.EfirFunctions
{
    internal class EfirRiskGroupFunction : BaseFunction
    {
        private readonly IRiskProvider _riskProvider;
        private readonly IRiskApi _riskApi;
        private readonly IMoexProvider _moexProvider;

        public EfirRiskGroupFunction(
            FunctionRequirements requirements,
            IRiskProvider riskProvider,
            IRiskApi riskApi,
            IMoexProvider moexProvider)
            : base(requirements)
        {
            _riskProvider = riskProvider;
            _riskApi = riskApi;
            _moexProvider = moexProvider;
        }

        [ExcelFunction(
            Description = "Группа риска инструмента для расчета рыночного риска",
            Category = "EFIR Functions",
            IsVolatile = false,
            IsMacroType = false,
            IsThreadSafe = true)]
        public object EfirRiskGroup(
            [ExcelArgument(Name = "Isin", Description = "ISIN или RegCode инструмента, код индекса")]
            string isin,
            [ExcelArgument(Name = "Calculation Date", Description = "Дата, на которую вычисляется рыночный риск")]
            object calculationDate,
            [ExcelArgument(Name = "Funding Flag",
                Description =
                    "Флаг фондирования:\n1 - инструмент фондируется в валюте номинала,\n0 - инструмент фондируется в валюте отличной от валюты номинала")]
            [AcceptableValues(0, 1)]
            object fundingFlag,
            [ExcelArgument(Name = "Offer Enable", Description = "(необязательный) Учитывать ли оферту при расчете")]
            [DefaultValue(false)]
            object offerEnable,
            [ExcelArgument(Name = "Use Frozen Dates",
                Description = "(необязательный) Учитывать ли даты заморозки (Да - по умолчанию)")]
            [DefaultValue(true)]
            object useFrozenDates,
            [ExcelArgument(Name = "Edition", Description = "(необязательный) Положение ЦБ: '387-П', '511-П', '4969-У'")]
            [DefaultValue(null)]
            [AcceptableValues("387-П", "511-П", "4969-У")]
            object marketRiskEdition,
            [ExcelArgument(Name = "Bank Norm Edition",
                Description = "(необязательный) Редакция инструкции 199-И ЦБ РФ: 139-И, 180-И, 180-И/2018, 180-И/2019")]
            [DefaultValue(null)]
            [AcceptableValues("180-И", "139-И", "180-И/2018", "180-И/2019")]
            object bankNormEdition,
            [ExcelArgument(Name = "PositionOpenDate",
                Description = "(необязательный) Дата открытия (покупки) позиции")]
            [DefaultValue(null)]
            object positionOpenDate)
        {
            // The method is captured first because the missing-ISIN warning below needs it before
            // PrepareCall has run.
            var method = MethodBase.GetCurrentMethod();

            // The ISIN is checked before PrepareCall, so a blank ISIN gives a warning and an empty
            // cell with no further argument checks.
            if (BaseParamsParser.IsMissing(isin))
            {
                GenericWarning(method, "Аргумент Isin не указан");
                return "";
            }

            var prepared = PrepareCall(method, isin, calculationDate, fundingFlag, offerEnable, useFrozenDates, marketRiskEdition,
                bankNormEdition, positionOpenDate);

            if (prepared.HasError)
            {
                return prepared.Error;
            }

            // A custom instrument skips request parsing and the risk service; its funding flag is
            // parsed with 0 as the default.
            var customInstrument = CustomInstrumentsProvider.GetCustomInstrument(isin, prepared.Caller);

            if (customInstrument != null)
            {
                return customInstrument.EfirRiskGroup(BaseParamsParser.Parse(fundingFlag, 0));
            }

            if (!BaseParamsParser.TryCreateRequest(prepared, out EfirRiskGroupRequest request))
                return ErrorReport(request);

            return ReturnCallAsync(prepared, async () =>
            {
                // Only the find result of the validation is used; a code it does not recognise
                // gives a warning instead of a group.
                var (finType, _) = PfiValidatorHelper.GetPfiValidator(_moexProvider).ValidateCode(isin);

                if (finType == FindResult.NotFound)
                {
                    return InvalidInstrumentTypeErrorAsWarning(prepared, isin, "Isin");
                }

                var riskType = _riskProvider.GetRiskAvailability(prepared, request.Isin, request.CalculationDate,
                    "percent", request.MarketRiskEdition);

                // Any other result, including none, goes on to the service call.
                if (riskType == PercentRiskType.Yield)
                {
                    return string.Empty;
                }

                // Both editions go into the request as name/value pairs, and the market-risk
                // edition is also sent as its own field.
                var editions = new Editions
                {
                    MarketRisk = request.MarketRiskEdition,
                    BankNorm = request.BankNormEdition
                };

                var result = await _riskApi.RiskGroupAsync(new RiskGroupRequest
                {
                    cbrInstructions = editions.ToNameValuePairs(),
                    date = request.CalculationDate,
                    edition = request.MarketRiskEdition,
                    funding = request.FundingFlag,
                    isin = request.Isin,
                    offerEnable = request.OfferEnable,
                    positionOpenDate = request.PositionOpenDate,
                    useFrozenDates = request.UseFrozenDates
                }).ValueOrThrow();

                if (result == null || !result.Error.IsNone())
                {
                    return GenericError(request.CallInfo, $"Ошибка получения группы риска для '{request.Isin}': {result?.Error}");
                }

                // The service value -2 is shown as 0; every other group, including -1, is returned
                // unchanged.
                if (result.Group == -2)
                {
                    return 0;
                }

                return result.Group;
            });
        }

        internal class EfirRiskGroupRequest : ExcelInvokeParams
        {
            public string Isin { get; set; }

            /// <summary>
            /// Unlike the rate function's request, the date here is not nullable and is passed
            /// straight to the service.
            /// </summary>
            public DateTime CalculationDate { get; set; }

            public int FundingFlag { get; set; }

            public bool OfferEnable { get; set; }

            public bool UseFrozenDates { get; set; }

            public string MarketRiskEdition { get; set; }

            public string BankNormEdition { get; set; }
            public DateTime? PositionOpenDate { get; set; }
        }

        /// <summary>
        /// Writes four entries for one row: a rule response and a group response for each funding
        /// flag, all with offerEnable fixed at false.
        /// </summary>
        internal static void PutToCache(IMemoryCache cache, string isin, DateTime date, bool useFrozenDates, Editions editions, MarketRiskDataFields row, DateTime? positionOpenDate)
        {
            PutRiskGroupRule(GetRuleRequest(0));
            PutRiskGroupRule(GetRuleRequest(1));
            
            PutRiskGroup(GetRequest(0));
            PutRiskGroup(GetRequest(1));

            // Builds the same field set as GetRequest below, so both responses for one funding
            // flag describe the same query.
            RiskGroupRuleRequest GetRuleRequest(int fundingFlag)
            {
                return new RiskGroupRuleRequest
                {
                    isin = isin,
                    date = date,
                    funding = fundingFlag,
                    offerEnable = false,
                    useFrozenDates = useFrozenDates,
                    edition = editions.MarketRisk,
                    cbrInstructions = editions.ToNameValuePairs(),
                    positionOpenDate = positionOpenDate,
                };
            }

            RiskGroupRequest GetRequest(int fundingFlag)
            {
                return new RiskGroupRequest
                {
                    isin = isin,
                    date = date,
                    funding = fundingFlag,
                    offerEnable = false,
                    useFrozenDates = useFrozenDates,
                    edition = editions.MarketRisk,
                    cbrInstructions = editions.ToNameValuePairs(),
                    positionOpenDate = positionOpenDate,
                };
            }

            // Each value is wrapped in QueryResult<T> before it is stored.
            void Put<T>(string method, object request, T data)
            {
                var key = CacheService.MakeKey<RiskApi>(method, request);
                cache.Add(key, new QueryResult<T>(data));
            }

            void PutRiskGroupRule(RiskGroupRuleRequest request)
            {
                // The row's error is copied into every entry; a missing rule for the chosen flag
                // is stored as an empty string.
                var result = new RiskGroupRuleResponse
                {
                    Error = row.error,
                    Rule = (request.funding == 0 ? row.riskgrouprule_f0 : row.riskgrouprule_f1) ?? ""
                };

                Put("RiskGroupRuleAsync", request, result);
            }

            void PutRiskGroup(RiskGroupRequest request)
            {
                // A missing group is stored as -1. For example, with riskgroup_f1 null, the
                // funding 1 entry holds Group -1, a value that EfirRiskGroup does not remap,
                // unlike -2.
                var result = new RiskGroupResponse
                {
                    Error = row.error,
                    Group = (request.funding == 0 ? row.riskgroup_f0 : row.riskgroup_f1) ?? -1
                };

                Put("RiskGroupAsync", request, result);
            }
        }
    }
}
