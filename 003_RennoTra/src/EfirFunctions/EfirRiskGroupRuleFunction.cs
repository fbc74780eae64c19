/*
 * Exposes an Excel function that returns the rule text by which an instrument's risk group was
 * determined. After argument preparation, a custom instrument registered for the caller answers
 * directly. All other calls get a request built with the request type of EfirRiskGroupFunction.
 * Inside ReturnCall the code is checked through a PFI validator built from the moex provider, then
 * percent-risk availability is checked. Last comes a blocking call to the risk API that carries
 * both regulatory editions. API failures become GenericError values, and a missing rule becomes an
 * empty string.
 */
using System.ComponentModel;
using System.Reflection;
using System.Threading.Tasks;
using Common;
using DataHubAdapter;
using Efir.DataHub.Models.Models.Risk;
using Efir.DataHub.Models.Requests.V2.Risk;
using RennoTra.Caches;
using RennoTra.Providers;
using ExcelDna.Integration;

namespace RennoTra.EfirFunctions
{
    class EfirRiskGroupRuleFunction : BaseFunction
    {
        /// <summary>
        /// Used only to check whether percent risk is available for the instrument and date.
        /// </summary>
        private readonly IRiskProvider _riskProvider;
        /// <summary>
        /// Remote API that computes the risk-group rule.
        /// </summary>
        private readonly IRiskApi _riskApi;
        /// <summary>
        /// Needed only to obtain the PFI validator for the instrument code.
        /// </summary>
        private readonly IMoexProvider _moexProvider;

        public EfirRiskGroupRuleFunction(FunctionRequirements requirements, IRiskProvider riskProvider, IRiskApi riskApi,
            IMoexProvider moexProvider) : base(requirements)
        {
            _riskProvider = riskProvider;
            _riskApi = riskApi;
            _moexProvider = moexProvider;
        }

        [ExcelFunction(Description = "Правило, по которому была определена группа риска", Category = "EFIR Functions", IsVolatile = false, IsMacroType = false, IsThreadSafe = true)]
        public object EfirRiskGroupRule(
            [ExcelArgument(Name = "Isin",
                 Description = "ISIN или RegCode инструмента, код фондового индекса")]
            string isin,
            [ExcelArgument(Name = "Calculation Date",
                 Description = "Дата, на которую вычисляется рыночный риск")]
            object calculationDate,
            [ExcelArgument(Name = "Funding Flag",
                 Description = "Флаг фондирования:\n1 - инструмент фондируется в валюте номинала,\n0 - инструмент фондируется в валюте отличной от валюты номинала")]
            [AcceptableValues(0, 1)]
            object fundingFlag,

            
            [ExcelArgument(Name = "Offer Enable",
                 Description = "(необязательный) Учитывать ли оферту при расчете")]
            [DefaultValue(false)]
            object offerEnable,
            [ExcelArgument(Name = "Use Frozen Dates",
                Description = "(необязательный) Учитывать ли даты заморозки (Да - по умолчанию)")]
            [DefaultValue(true)]
            object useFrozenDates,
            [ExcelArgument(Name = "Edition",
                 Description = "(необязательный) Положение ЦБ: '387-П', '511-П', '4969-У'")]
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
            // All eight arguments are passed in the same order as the method's parameters.
            CallInfo prepared = PrepareCall(MethodBase.GetCurrentMethod(), isin, calculationDate, fundingFlag, offerEnable,
                useFrozenDates, marketRiskEdition, bankNormEdition, positionOpenDate);
            if (prepared.HasError)
            {
                return prepared.Error;
            }

            // The custom-instrument check runs before the request is parsed, so fundingFlag is
            // parsed here from the raw argument, with 0 as the fallback.
            CustomInstrument customInstrument = CustomInstrumentsProvider.GetCustomInstrument(isin, prepared.Caller);
            if (customInstrument != null)
            {
                return customInstrument.EfirRiskGroupRule(fundingFlag.Parse(0));
            }


            // The request type is shared with EfirRiskGroupFunction. It has to carry every field
            // read below, including FundingFlag, both editions and PositionOpenDate.
            if (!BaseParamsParser.TryCreateRequest(prepared, out EfirRiskGroupFunction.EfirRiskGroupRequest request))
            {
                return ErrorReport(request);
            }

            // The synchronous ReturnCall variant is used, so the API call below has to block for
            // its result.
            return ReturnCall(prepared, request,
                () => {
                    // A code only counts as the wrong instrument type when the validator returns
                    // NotFound in Item1. This case is returned as a warning, not an error.
                    if (PfiValidatorHelper.GetPfiValidator(_moexProvider).ValidateCode(isin).Item1 ==
                        FindResult.NotFound)
                    {
                        return InvalidInstrumentTypeErrorAsWarning(prepared, isin, "Isin");
                    }

                    // When percent risk is unavailable for this date and edition, no rule applies,
                    // so the cell is left empty instead of showing an error.
                    if (_riskProvider.GetRiskAvailability(prepared, request.Isin, request.CalculationDate, "percent",
                            request.MarketRiskEdition) ==
                        BridaZo.Common.RateForRiskGroup.PercentRiskType.NotAvailable)
                    {
                        return string.Empty;
                    }

                    // Both editions are grouped here so they can be sent as name-value pairs in
                    // cbrInstructions.
                    Editions editions = new Editions()
                    {
                        MarketRisk = request.MarketRiskEdition,
                        BankNorm = request.BankNormEdition,
                    };

                    // The async API call runs on a pool thread and .Result blocks until it
                    // finishes. The market-risk edition is sent twice: as edition and inside
                    // cbrInstructions.
                    RiskGroupRuleResponse resultValue = Task.Run(async () => (await _riskApi.RiskGroupRuleAsync(new RiskGroupRuleRequest
                    {
                        isin = request.Isin,
                        date = request.CalculationDate,
                        funding = request.FundingFlag,
                        offerEnable = request.OfferEnable,
                        useFrozenDates = request.UseFrozenDates,
                        edition = request.MarketRiskEdition,
                        cbrInstructions = editions.ToNameValuePairs(),
                        positionOpenDate = request.PositionOpenDate
                    })).Value).Result;
                    // A null response and a response with a non-empty Error are both reported; the
                    // ?. keeps the message valid when the response is null.
                    if (resultValue == null || !string.IsNullOrEmpty(resultValue.Error))
                    {
                        return GenericError(request.CallInfo,
                            $"Ошибка получения правила группы риска для '{request.Isin}': {resultValue?.Error}");
                    }

                    // A successful response with no rule yields an empty string.
                    return resultValue.Rule ?? "";
                });
        }
    }
}
