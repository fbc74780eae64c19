/*
 * Excel worksheet function that returns the 421-П classification rule for an instrument, plus a
 * helper that seeds the memory cache with rule responses taken from a market-risk data row. The
 * worksheet path matches the days function: parse, warn on an unknown identifier, let the 421
 * provider validate its arguments, then read the rule value from its data. PutToCache writes two
 * entries per row, one for the calculation date and one for 30 days earlier. Both use keys built
 * the way a Rule421Async request key is built, so lookups with a matching key find them.
 */
using System;
using System.Collections.Concurrent;
using System.ComponentModel;
using System.Reflection;
using DataHubAdapter;
using DataHubAdapter.GenericAdapters;
using Efir.DataHub.Models.Models.Risk;
using Efir.DataHub.Models.Requests.V2.Risk;
using RennoTra.Caches;
using RennoTra.Common;
using RennoTra.Models;
using RennoTra.Providers;
using Common;


using ExcelDna.Integration;

namespace RennoTra.EfirFunctions
{
    internal class Efir421QualifierFunction : BaseFunction
    {
        private readonly IRule421Provider _rule421Provider;
        private readonly IFinToolCache _fintoolCache;

        public Efir421QualifierFunction(FunctionRequirements requirements, IRule421Provider rule421Provider, IFinToolCache fintoolCache)
            : base(requirements)
        {
            _rule421Provider = rule421Provider;
            _fintoolCache = fintoolCache;
        }

        [ExcelFunction(Description = "Правило классификации актива по положению 421-П «Базель III»",
            Category = "EFIR Functions",
            IsVolatile = false)]
        public object Efir421Qualifier([RennoTraArgument(Name = "Isin", Description = "ISIN или RegCode инструмента")] string isin,
            [RennoTraArgument(Type = typeof(DateTime), Name = "Date", Description = "Дата расчета")] object date,
            [RennoTraArgument(Name = "Use Frozen Dates", Default = true, Description = "(необязательный) Учитывать ли даты заморозки (Да - по умолчанию)")] object useFrozenDates,
            [RennoTraArgument(Type = typeof(string), Name = "Country", Default = null, Description = "(необязательный) Двухбуквенный регистронезависимый код страны ", AllowReference = true)] object country,
            [RennoTraArgument(Name = "VLA Edition", Default = "old", Acceptable = new object[] { "old", "new", "421-П", "421-П (New)"}, Description = "(необязательный) Редакция 421-П (old (по умолчанию), new)", AllowReference = true)] object vlaEdition,
            [RennoTraArgument(Name = "IR_PD Level", Type = typeof(int), Default = null, Description = "(необязательный) Уровень вероятности дефолта при использовании ПВР.\r\nПринимает целые положительные значения.", AllowReference = true)] object irPdLevel,
            [RennoTraArgument(Name = "Use frozen max 30d loss", Type = typeof(bool), Default = false, Description = "(необязательный) Флаг использования значения обесценивания на 18.02.2022, по умолчанию ЛОЖЬ", AllowReference = true)] object useFrozenMax30dLoss,
            [RennoTraArgument(Name = "Max 30d Loss Source Name", Default = null, Description = "(необязательный) Наименование источника данных, по которым рассчитаны значения обесценения (main, pcnrd, rudip, moex)", Acceptable = new object[] { "main", "pcnrd", "rudip", "moex" }, Type = typeof(string))] string max30dLossSourceName,
            [RennoTraArgument(Name = "Force lvl 1 MSFO", Type = typeof(bool), Default = false, Description = "(необязательный) Считать инструменты принадлежащими уровню 1 по МСФО, по умолчанию ЛОЖЬ", AllowReference = true)] object forceIfrsLvl1)
        {
            var info = MethodBase.GetCurrentMethod();

            // A missing Isin is checked before any parsing: the cell shows an empty string with a
            // warning rather than an error.
            if (isin.IsMissing())
            {
                GenericWarning(info, "Аргумент Isin не указан");
                return "";
            }

            var prepared = PrepareParsedCall(
                MethodBase.GetCurrentMethod(),
                isin, date, useFrozenDates, country, vlaEdition, irPdLevel, useFrozenMax30dLoss, max30dLossSourceName, forceIfrsLvl1);
         
            if (prepared.HasError)
                return ErrorReport(prepared);

            // Not finding the identifier only warns; the provider still receives the call.
            if (!_fintoolCache.TryFindItem(new TypedId(isin), out var _))
            {
                InvalidInstrumentIdErrorAsWarning(prepared, isin, "Isin");
            }

            if (!_rule421Provider.ParseArguments(prepared))
            {
                return ErrorReport(prepared);
            }

            return ReturnCall(prepared, () =>
            {
                var data = _rule421Provider.GetData(prepared);
                // GetRuleValue supplies the result; null data or a null rule value yields #VALUE!.
                return (object)data?.GetRuleValue() ?? ExcelError.ExcelErrorValue;
            });
        }

        /// <summary>
        /// The row carries both the current qualifier and the one 30 days earlier; useFrozenDates
        /// may be null and goes into the keys as given.
        /// </summary>
        internal static void PutToCache(IMemoryCache cache, string isin, DateTime calcDate, bool? useFrozenDates, MarketRiskDataFields row)
        {
            // Builds one response. The days figure is kept, cast to int, only when addDays is set
            // and the row has a value; otherwise it is null. The row's error text is copied into
            // every response.
            Rule421Response Rule421Response(string rule, bool addDays)
            {
                return new Rule421Response
                {
                    DaysAfterBreakingRule = addDays && row.daysafterbreakingrules421.HasValue ? (int)row.daysafterbreakingrules421.Value : (int?)null,
                    Error = row.error,
                    Rule = rule
                };
            }

            void PutToCache(DateTime date, Rule421Response data)
            {
                // The key uses the Rule421Async method name and a request fixed to the "old" VLA
                // edition, which is the VLA Edition argument's default. Only requests with that
                // edition and the same isin, date and frozen flag map to these entries.
                var key = CacheService.MakeKey<RiskApi>("Rule421Async", new Rule421Request
                {
                    isin = isin,
                    date = date,
                    useFrozenDates = useFrozenDates,
                    vla_edition = "old"
                });

                cache.Add(key, new QueryResult<Rule421Response>(data));
            }

            // For a calculation date D, the first entry holds qualifier421 with its days count.
            // The second is stored under D minus 30 days with qualifier421_30, or an empty rule
            // when that is null, and no days count.
            PutToCache(calcDate, Rule421Response(row.qualifier421, true));
            PutToCache(calcDate.AddDays(-30), Rule421Response(row.qualifier421_30 ?? "", false));
        }
    }
}
