/*
 * Provides an Excel function that returns one named parameter of an instrument's
 * asset-classification rule result for a date. After argument parsing, custom instruments yield an
 * empty string and identifiers unknown to the instrument cache yield a warning, both before any
 * provider request. Inside ReturnCall the provider is queried synchronously. The result is then
 * narrowed by the funding, guaranteed-part and position-date flags, and the requested parameter is
 * read from it by name. CapitalAdequacyRepoDiscountFunction calls this method directly for its
 * older dates.
 */
using System;
using System.ComponentModel;
using System.Reflection;
using Common;
using DataHubAdapter;
using Efir.DataHub.Models.Requests.V2.Risk;
using RennoTra.Caches;
using RennoTra.Models;
using RennoTra.Providers;
using ExcelDna.Integration;
using BridaZo.Common.CapitalAdequacy;

namespace RennoTra.EfirFunctions
{
    /// <summary>
    /// Получение параметров из результата правила классификации актива (класс 199-И)
    /// </summary>
    internal class CapitalAdequacyParamFunction : BaseFunction
    {
        private readonly ICapitalAdequacyParamProvider _capitalAdequacyParamProvider;
        /// <summary>
        /// This cache is used only to check that the identifier exists; the found item is
        /// discarded.
        /// </summary>
        private readonly IFinToolCache _finToolCache;

        public CapitalAdequacyParamFunction(FunctionRequirements requirements, 
            ICapitalAdequacyParamProvider capitalAdequacyParamProvider,
            IFinToolCache finToolCache)
            : base(requirements)
        {
            _capitalAdequacyParamProvider = capitalAdequacyParamProvider;
            _finToolCache = finToolCache;
        }

        [ExcelFunction(Description = "Правило классификации актива по инструкции 199-И", Category = "EFIR Functions", IsVolatile = false,
            IsMacroType = false, IsThreadSafe = true)]
        public object CapitalAdequacyParam(
            [ExcelArgument(Name = "Isin", Description = "ISIN или RegCode инструмента")] object isin,
            [ExcelArgument(Name = "Date", Description = "Дата расчета")] object date,
            [ExcelArgument(Name = "Param Name", Description = "Название параметра")]
            [AcceptableValues("DOC_SHORTNAME_RUS", "REPO_DISCOUNT", "RULE", "CREDIT_RISK_RATIO", "RISK_GROUP", "REASON", "CODE")]
            object paramName,
            [ExcelArgument(Name = "Funding Flag", Description = "(необязательный) Флаг фондирования в рублях")] [DefaultValue(false)] object fundingFlag,
            [ExcelArgument(Name = "For Guaranteed", Description = "(необязательный) Флаг части выпуска: 1 - гарантированная, 0 - негарантированная")] [DefaultValue(true)]
            object forGuaranteed,
            [ExcelArgument(Name = "Use Frozen Dates", Description = "(необязательный) Учитывать ли даты заморозки (1 (да) - по умолчанию)")] [DefaultValue(true)]
            object useFrozenDates,
            [ExcelArgument(Name = "Open Position Date", Description = "(необязательный) Дата открытия позиции")] [DefaultValue(null)]
            object openPositionDate,
            [ExcelArgument(Name = "Bank Norm Edition", Description = "(необязательный) Редакция инструкции 199-И ЦБ РФ: 139-И, 180-И, 180-И/2018, 180-И/2019")]
            [DefaultValue(null)]
            [AcceptableValues("180-И", "180-И/2018", "180-И/2019")]
            object bankNormEdition
        )
        {
            var prepared = PrepareCall(MethodInfo.GetCurrentMethod(), 
                isin,
                date,
                paramName,
                fundingFlag,
                forGuaranteed,
                useFrozenDates,
                openPositionDate,
                bankNormEdition);

            if (prepared.HasError)
                return prepared.Error;

            if (!BaseParamsParser.TryCreateRequest(prepared, out CapitalAdequacyParamRequest request))
                return ErrorReport(request);

            // Instruments registered as custom for this caller are answered with an empty string
            // instead of being looked up.
            if (CustomInstrumentsProvider.GetCustomInstrument(request.Isin, prepared.Caller) != null)
                return String.Empty;

            // A cache miss returns a warning-style error and never reaches the provider.
            if (!_finToolCache.TryFindItem(new TypedId(request.Isin), out _))
                return InvalidInstrumentIdErrorAsWarning(prepared, request.Isin, "Isin");

            // Wrapping the edition in Editions lets it be sent as name/value pairs in
            // cbrInstructions. A null edition, which is the default, is passed along as is.
            request.Editions = new Editions() { BankNorm = request.BankNormEdition };
            return ReturnCall(prepared, request, () =>
            {
                // fundingFlag, forGuaranteed and paramName are not sent to the provider; they are
                // applied afterwards to the returned result.
                var result = _capitalAdequacyParamProvider.GetCapitalAdequacy(new CapitalAdequacyParamsRequest
                {
                    id = request.Isin,
                    date = request.Date,
                    positionOpenDate = request.OpenPositionDate,
                    useFrozenDates = request.UseFrozenDates,
                    cbrInstructions = request.Editions.ToNameValuePairs()
                });

                // A null result also lands here. In that case result?.Error is null and the
                // concatenation adds nothing, so the message ends right after the colon.
                if (result == null || !String.IsNullOrEmpty(result.Error))
                    return GenericError(prepared, "Ошибка получения правила классификации актива: " + result?.Error);

                var instrumentClass = result.GetCapitalAdequacy(request.FundingFlag, request.ForGuaranteed, request.OpenPositionDate);
                // DOC_SHORTNAME_RUS is special-cased because the generic lookup below would search
                // for DOCSHORTNAMERUS instead of DocShortName.
                if (request.ParamName.Equals("DOC_SHORTNAME_RUS", StringComparison.InvariantCultureIgnoreCase))
                    return instrumentClass.DocShortName;

                // Other names become property names by dropping underscores. For example,
                // CREDIT_RISK_RATIO turns into CREDITRISKRATIO before GetPropertyValue resolves it
                // on instrumentClass.
                return instrumentClass.GetPropertyValue(request.ParamName.Replace("_", ""));
            });
        }

        private class CapitalAdequacyParamRequest : ExcelInvokeParams
        {
            public string Isin { get; set; }
            /// <summary>
            /// Unlike OpenPositionDate, Date is non-nullable, so the parsed request always carries
            /// a concrete calculation date.
            /// </summary>
            public DateTime Date { get; set; }
            public string ParamName { get; set; }
            public bool FundingFlag { get; set; }
            public bool ForGuaranteed { get; set; }
            public bool UseFrozenDates { get; set; }
            public DateTime? OpenPositionDate { get; set; }
            public string BankNormEdition { get; set; }
            /// <summary>
            /// Editions is not an Excel argument. The method fills it from BankNormEdition just
            /// before the provider call.
            /// </summary>
            public Editions Editions { get; set; }
        }
    }
}
