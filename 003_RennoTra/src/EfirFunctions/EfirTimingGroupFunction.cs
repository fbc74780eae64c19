/*
 * Answers the Excel worksheet function EfirTimingGroup, which reports an instrument's timing group
 * for market-risk calculation. It checks that the instrument argument is present, parses all
 * arguments, and asks the risk-date provider to build a request from them. A custom instrument
 * registered for the calling cell is answered at once from its own data. Otherwise the work runs
 * asynchronously: the code is first checked with the Pfi validator, then the risk-date provider is
 * queried and one value is picked from its result.
 */
using System.ComponentModel;
using System.Reflection;
using Common;
using RennoTra.Caches;
using RennoTra.Common;
using RennoTra.Providers;
using ExcelDna.Integration;
using ExcelDna.Integration.Extensibility;
using ExcelDna.Integration.Rtd;

namespace RennoTra.EfirFunctions
{
    class EfirTimingGroupFunction : BaseFunction
    {
        /// <summary>
        /// Source of both the request built from the parsed arguments and the asynchronous
        /// timing-group data.
        /// </summary>
        private readonly IRiskDateProvider _riskDateProvider;
        /// <summary>
        /// Used only to obtain the Pfi validator that screens instrument codes before the risk-date
        /// lookup.
        /// </summary>
        private readonly IMoexProvider _moexProvider;

        public EfirTimingGroupFunction(FunctionRequirements requirements, IRiskDateProvider riskDateProvider, IMoexProvider moexProvider) :
            base(requirements)
        {
            _riskDateProvider = riskDateProvider;
            _moexProvider = moexProvider;
        }

        [ExcelFunction(Description = "Группа срочности инструмента для расчета рыночного риска",
            Category = "EFIR Functions", IsVolatile = false, IsMacroType = false, IsThreadSafe = true)]
        public object EfirTimingGroup(
            [ExcelArgument(Name = "Isin", Description = "ISIN или RegCode инструмента")]
            object isin,
            [ExcelArgument(Name = "Calculation Date",
                Description = "Дата, на которую вычисляется рыночный риск", AllowReference = true)]
            object calculationDate,
            [ExcelArgument(Name = "Position Date",
                Description = "(необязательный) Предполагаемая дата закрытия позиции по данному инструменту",
                AllowReference = true)]
            [DefaultValue(null)]
            object positionDate,
            [ExcelArgument(Name = "Offer Enable", Description =
                "(необязательный, устарел, всегда ЛОЖЬ) Учитывать ли оферту при определении группы срочности")]
            [DefaultValue(false)]
            object offerEnable,
            [ExcelArgument(Name = "Return Value",
                Description =
                    "0 - номер группы, 1 - название группы, 2 - дата, 3 - критерий определения даты")]
            [DefaultValue(RennoTra.Providers.RiskDate.ReturnValueType.Timing)]
            object returnValue,
            [ExcelArgument(Name = "Edition",
                Description =
                    "(необязательный) Положение ЦБ: '387-П' или '511-П'")]
            [DefaultValue(null)]
            object edition
        )
        {
            // The current method's metadata is passed to the warning and to PrepareCall, so both
            // work with this Excel function's own description.
            var method = MethodInfo.GetCurrentMethod();

            // This check runs before any parsing, so a missing Isin gives a blank cell with a
            // warning rather than an Excel error value.
            if (BaseParamsParser.IsMissing(isin))
            {
                GenericWarning(method, "Аргумент Isin не указан");
                return string.Empty;
            }

            // The arguments are passed in the same order as the method signature.
            var prepared = PrepareCall(method, isin, calculationDate, positionDate, offerEnable, returnValue, edition);

            if (prepared.HasError)
                return prepared.Error;

            // When the request cannot be built, the partly filled request is still what
            // ErrorReport receives.
            if (!_riskDateProvider.TryCreateRequest(prepared, out var request))
                return ErrorReport(request);

            // A custom instrument bypasses the validator and the provider, and its answer is
            // returned synchronously.
            var customInstrument = CustomInstrumentsProvider.GetCustomInstrument(request.Isin, prepared.Caller);
            if (customInstrument != null)
                return customInstrument.EfirTimingGroup(request.CalculationDate, request.ReturnValue);

            return ReturnCallAsync(prepared, async () =>
            {
                var pfiValidator = PfiValidatorHelper.GetPfiValidator(_moexProvider);
                // Only the first item of the validation result is checked; any outcome other than
                // NotFound goes on to the provider.
                if (pfiValidator.ValidateCode(request.Isin).Item1 == FindResult.NotFound)
                    return InvalidInstrumentTypeErrorAsWarning(prepared, request.Isin, "Isin");

                var r = await _riskDateProvider.GetDataAsync(request);

                // A null provider result shows #VALUE!, while a result lacking the requested value
                // (group number, name, date or criterion) shows an empty string.
                return r != null ? r.GetValue(request.ReturnValue) ?? "" : (object)ExcelError.ExcelErrorValue;
            });
        }
    }
}
