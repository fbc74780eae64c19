/*
 * Exposes an Excel worksheet function that takes a set of instrument codes and a long list of
 * risk-related flags and returns a table of capital-adequacy classification fields from the risk
 * provider. Raw arguments first go through PrepareCall. BaseParamsParser then fills a private
 * request object from them, and a missing field list is replaced by every property name of
 * CapitalAdequacyFinalizedFieldsEx. Only the provider call and the shaping of its result run
 * inside ReturnCallAsync, where the returned data is cut down to the requested fields and fitted
 * to the caller's range.
 */
using System;
using System.ComponentModel;
using Common;
using Common.RowExtensions;
using RennoTra.Models;
using RennoTra.Providers;
using ExcelDna.Integration;

namespace RennoTra.EfirFunctions
{
    /// <summary>
    /// ФИПД
    /// </summary>
    internal class CapitalAdequacyFinalizedFunction : BaseArrayFunction
    {
        /// <summary>
        /// Set once in the constructor and read only inside the asynchronous part of the call.
        /// </summary>
        private readonly IRiskComProvider _riskComProvider;

        public CapitalAdequacyFinalizedFunction(FunctionRequirements requirements, IRiskComProvider riskComProvider)
            : base(requirements)
        {
            _riskComProvider = riskComProvider;
        }

        /// <summary>
        /// The function is marked thread-safe and non-volatile, so Excel may evaluate it on worker
        /// threads and recalculates it only when its inputs change.
        /// </summary>
        [ExcelFunction(Description = "Возвращает классификатор финансового инструмента и коэффициент риска для взвешивания в капитале", Category = "EFIR Functions",
            IsVolatile = false, IsMacroType = false, IsThreadSafe = true)]
        public object CapitalAdequacyFinalized(
            [RennoTraArgument(Name = "Codes", Description = "Коды инструментов")]
            object codes,
            [RennoTraArgument(Name = "Date", Default = null, Description = "Дата расчета норматива. Необязательная. По умолчанию текущая.")]
            object date,
            [RennoTraArgument(Name = "Fields", Description = "Список полей")] [AcceptableModel(typeof(CapitalAdequacyFinalizedFieldsEx))]
            object fields,
            [RennoTraArgument(Name = "Funding", Default = true, Description = "Флаг фондирования в валюте номинала. Необязательный. По умолчанию true.")]
            object funding,
            [RennoTraArgument(Name = "Use Frozen Dates", Default = true, Description = "Использовать даты заморозки рейтингов. Необязательный. По умолчанию true.")]
            object useFrozenDates,
            [RennoTraArgument(Name = "Position Open Date", Default = null,
                Description = "Дата открытия (покупки) позиции. Необязательная. По умолчанию текущая.")]
            object positionOpenDate,
            [RennoTraArgument(Name = "Covered By 646-p", Default = false, Description = "Флаг «актив уменьшает капитал в целях 646-П». Необязательный. По умолчанию false.")]
            object coveredBy646p,
            [RennoTraArgument(Name = "Reorg Part", Default = false,
                Description = "Флаг «актив является частью мероприятий по финансовому оздоровлению (Банк России или АСВ)». Необязательный. По умолчанию false")]
            object reorgPart,
            [RennoTraArgument(Name = "Has Market Risk 511-p", Default = false, Description = "Флаг «по активу рассчитывается рыночный риск в соответствии с 511-П». Необязательный. По умолчанию false.")]
            object hasMarketRisk511p,
            [RennoTraArgument(Name = "Has Risk 647-p", Default = false, Description = "Флаг «по активу рассчитывается риск в соответствии с 647-П». Необязательный. По умолчанию false")]
            object hasRisk647p,
            [RennoTraArgument(Name = "Non 2732-u Depos", Default = false, Description = "Флаг «депозитарий, удостоверяющий активы, не удовлетворяет условиям 2732-У». Необязательный. По умолчанию false.")]
            object non2732uDepos,
            [RennoTraArgument(Name = "Not derecognized securities", Default = false, Description = "Флаг «ценные бумаги, переданные без прекращения признания». Необязательный. По умолчанию false.")]
            object notDerecognizedSecurities,
            [RennoTraArgument(Name = "Credit quality", Default = 1, Description = "Категория качества контрагента (значения от 1 до 5). Необязательный. По умолчанию 1.")]
            object creditQuality,
            [RennoTraArgument(Name = "Has default", Default = false, Description = "Флаг наличия события дефолта. Необязательный. По умолчанию false.")]
            object hasDefault,
            [RennoTraArgument(Name = "Is blocked", Default = false, Description = "Флаг блокировки инструментов. Необязательный. По умолчанию false.")]
            object isBlocked,
            [RennoTraArgument(Name = "Is secured debt", Default = false, Description = "Флаг того, что инструменты являются обеспеченными в целях 199и. Необязательный. По умолчанию false.")]
            object isSecuredDebt,
            [RennoTraArgument(Name = "Is exceeded invest limit", Default = false,
                Description = "Флаг превышения лимита вложений. Если true, то считать, что превышен лимит вложений. Необязательный. По умолчанию false.")]
            object isExceededInvestLimit)
        {
            // Arguments are bound to the method's parameters by position, so they follow the
            // signature's order.
            var callInfo = PrepareCall(System.Reflection.MethodBase.GetCurrentMethod(), 
                codes,
                date,
                fields,
                funding,
                useFrozenDates,
                positionOpenDate,
                coveredBy646p,
                reorgPart,
                hasMarketRisk511p,
                hasRisk647p,
                non2732uDepos,
                notDerecognizedSecurities,
                creditQuality,
                hasDefault,
                isBlocked,
                isSecuredDebt,
                isExceededInvestLimit);

            // PrepareCall reports argument problems through callInfo, and returning its Error here
            // stops before any parsing or provider call.
            if (callInfo.HasError)
                return callInfo.Error;

            // On failure the partly filled request is still handed to ErrorReport, which builds
            // the cell's error result from it.
            if (!BaseParamsParser.TryCreateRequest(callInfo, out CapitalAdequacyFinalizedRequest request))
                return ErrorReport(request);

            // When the parser leaves Fields null, all fields are requested. For example, with no
            // Fields argument every property name of CapitalAdequacyFinalizedFieldsEx is used, and
            // that same list later drives GetValuesArray.
            request.Fields = request.Fields ?? typeof(CapitalAdequacyFinalizedFieldsEx).GetPropertyNames();
            return ReturnCallAsync(callInfo, async () =>
            {
                // Fields is not sent to the provider, so selecting fields happens after the data
                // arrives. The first eleven values are positional and must match the provider
                // method's parameter order. The last five are named, so their positions there do
                // not matter.
                var data = await _riskComProvider.GetCapitalAdequacyFinalizedAsync(
                    request.Codes, 
                    request.Date,
                    request.Funding,
                    request.UseFrozenDates, 
                    request.PositionOpenDate,
                    request.CoveredBy646P,
                    request.ReorgPart,
                    request.HasMarketRisk511P,
                    request.HasRisk647P,
                    request.Non2732uDepos,
                    request.NotDerecognizedSecurities,
                    creditQuality: request.CreditQuality,
                    hasDefault: request.HasDefault,
                    isBlocked: request.IsBlocked,
                    isSecuredDebt: request.IsSecuredDebt,
                    isExceededInvestLimit: request.IsExceededInvestLimit);

                // GetValuesArray picks the requested fields from the returned data in
                // request.Fields order. The result is cast to a two-dimensional array before
                // ExtendArrayToRange fits it to the calling range.
                return (object[,])data.GetValuesArray(request.Fields).ExtendArrayToRange(callInfo, false);
            });
        }

        /// <summary>
        /// This is the target of BaseParamsParser.TryCreateRequest, and its property names follow
        /// the function's argument names. Flags are non-nullable bools, so every one has a concrete
        /// value by the time the provider is called.
        /// </summary>
        private class CapitalAdequacyFinalizedRequest : ExcelInvokeParams
        {
            public TypedId[] Codes { get; set; }
            /// <summary>
            /// Date is nullable, so an omitted date reaches the provider as null rather than as a
            /// fixed value. The argument description treats that as the current date.
            /// </summary>
            public DateTime? Date { get; set; }
            public string[] Fields { get; set; }
            public DateTime? PositionOpenDate { get; set; }
            
            public bool UseFrozenDates { get; set; }
            
            public bool CoveredBy646P { get; set; }
            public bool ReorgPart { get; set; }
            public bool HasMarketRisk511P { get; set; }
            public bool HasRisk647P { get; set; }
            public bool Non2732uDepos { get; set; }
            public bool NotDerecognizedSecurities { get; set; }
            
            public bool Funding { get; set; }
            public bool HasDefault { get; set; }
            public bool IsBlocked { get; set; }
            public bool IsSecuredDebt { get; set; }
            /// <summary>
            /// CreditQuality is the only integer argument. It is passed on to the provider exactly
            /// as parsed; the range of 1 to 5 given in its description is not enforced in this
            /// method.
            /// </summary>
            public int CreditQuality { get; set; }
            public bool IsExceededInvestLimit { get; set; }
        }
    }
}
