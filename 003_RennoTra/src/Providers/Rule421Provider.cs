/*
 * Fetches a 421-П rule result for an instrument from the risk API and wraps it in a Rule421Result,
 * whose getters give cell-ready values. ParseArguments validates the call's arguments and
 * normalizes them in place. GetDataAsync then reads them by name, so the vlaEdition it sends is
 * normalized only if ParseArguments ran first on the same call. Failures give null: API errors are
 * set on the call and transport errors are logged.
 */
using System;
using System.Threading.Tasks;
using Common;
using DataHubAdapter;
using RennoTra.Log;
using Efir.DataHub.Models.Models.Risk;
using Efir.DataHub.Models.Requests.V2.Risk;

namespace RennoTra.Providers
{
    public class Rule421Result
    {
        /// <summary>
        /// Примененное правило, по которому проходил инструмент
        /// </summary>
        public String Rule { get; set; }
        /// <summary>
        /// Количество дней с момента торгов инструмента в которые были нарушены правила
        /// </summary>
        public Int32? DaysAfterBreakingRule { get; set; }

        /// <summary>
        /// Both getters return an empty string instead of null when there is no value, and the day
        /// count comes back boxed as an Int32.
        /// </summary>
        public Object GetRuleValue()
        {
            if (!String.IsNullOrEmpty(Rule))
                return Rule;
            return String.Empty;
        }

        public Object GetDaysValue()
        {
            if (DaysAfterBreakingRule.HasValue)
                return DaysAfterBreakingRule;
            return String.Empty;
        }
    }

    public class Rule421Provider : IRule421Provider
    {
        /// <summary>
        /// The two values that ParseArguments normalizes vlaEdition to.
        /// </summary>
        public const String DefaultVlaValue = "old";
        public const String NewVlaValue = "new";

        private readonly IRiskApi _riskApi;
        private readonly IAddInLogger _logger;

        public Rule421Provider(IRiskApi riskApi, IAddInLogger logger)
        {
            _riskApi = riskApi;
            _logger = logger;
        }

        /// <summary>
        /// Blocking wrapper over GetDataAsync through Task.Run(...).Result; an exception surfaces
        /// as an AggregateException.
        /// </summary>
        public Rule421Result GetData(CallInfo callInfo)
        {
            return Task.Run(async () => await GetDataAsync(callInfo)).Result;
        }

        public async Task<Rule421Result> GetDataAsync(CallInfo callInfo)
        {
            var request = new Rule421Request
            {
                isin = callInfo.ArgValue<String>(Argument.Isin),
                useFrozenDates = callInfo.ArgValue<bool?>(Argument.UseFrozen),
                vla_edition = callInfo.ArgValue<String>(Argument.VlaEdition),
                date = callInfo.ArgValue<DateTime>(Argument.Date),
                bBCountry = callInfo.ArgValue<String>(Argument.Country),
                ir_pd_level = callInfo.ArgValue<Int32?>(Argument.IrPdLevel),
                useFrozenMax30dLoss = callInfo.ArgValue<bool?>(Argument.UseFrozenMax30dLoss),
                max30dLossSourceName = callInfo.ArgValue<String>(Argument.Max30dLossSourceName),
                force_ifrs_lvl1 = callInfo.ArgValue<bool?>(Argument.ForceIfrsLvl1)
            };

            var result = await _riskApi.Rule421Async(request);
            if (result.Unsuccessful(_logger))
                return null;

            // A successful call can still carry error text, which is set on the call and gives
            // null.
            if (!result.Value.Error.IsNone())
            {
                callInfo.SetError($"Ошибка при получении правила 421-П для '{request.isin}': {result.Value.Error}");
                return null;
            }

            return new Rule421Result
            {
                Rule = result.Value.Rule,
                DaysAfterBreakingRule = result.Value.DaysAfterBreakingRule
            };
        }

        public Boolean ParseArguments(CallInfo callInfo)
        {
            var vlaEdition = callInfo.ArgValue<String>(Argument.VlaEdition);
            // "new" and "421-П (New)" become "new"; any other value, null included, becomes "old".
            // The result is written back to the call.
            vlaEdition = vlaEdition.EqualsInvariant(NewVlaValue) || vlaEdition.EqualsInvariant("421-П (New)")
                ? NewVlaValue
                : DefaultVlaValue;
            callInfo.SetArgument(Argument.VlaEdition, vlaEdition);
            // A null level passes because the lifted comparison with null is false; only a
            // negative value such as -1 is rejected.
            if (callInfo.ArgValue<Int32?>(Argument.IrPdLevel) < 0)
            {
                callInfo.SetError(BaseParamsParser.InvalidArgument(callInfo.GetArgument(Argument.IrPdLevel)));
                return false;
            }

            string country = callInfo.ArgValue<string>(Argument.Country);
            // The country passes when IsNone holds or it is exactly two Latin letters such as
            // "RU"; "RUS" or "R1" gets an invalid-argument error.
            if (country.IsNone() || System.Text.RegularExpressions.Regex.IsMatch(country, @"^[a-zA-Z]{2}$"))
            {
                return true;
            }

            callInfo.SetError(BaseParamsParser.InvalidArgument(callInfo.GetArgument(Argument.Country)));
            return false;
        }

        /// <summary>
        /// Argument names shared by ParseArguments and GetDataAsync for reading and rewriting the
        /// call.
        /// </summary>
        private static class Argument
        {
            public const String Isin = "isin";
            public const String Country = "country";
            public const String VlaEdition = "vlaEdition";
            public const String Date = "date";
            public const String UseFrozen = "useFrozenDates";
            public const String Max30dLossSourceName = "max30dLossSourceName";
            public const String IrPdLevel = "irPdLevel";
            public const String UseFrozenMax30dLoss = "useFrozenMax30dLoss";
            public const String ForceIfrsLvl1 = "forceIfrsLvl1";
        }
    }
}
