/*
 * Excel worksheet function returning the number of days since an instrument stopped meeting the
 * 421-П classification rules. It parses the arguments and warns about an identifier the fin-tool
 * cache does not know. The 421 provider then validates the rule-specific arguments, and inside
 * ReturnCall the days value is read from the data the provider returns. It makes the same provider
 * calls as Efir421Qualifier but reads GetDaysValue instead of GetRuleValue.
 */
using System;
using System.Reflection;
using DataHubAdapter;
using DataHubAdapter.GenericAdapters;
using RennoTra.Caches;
using RennoTra.Models;
using RennoTra.Providers;
using ExcelDna.Integration;
using Common;

namespace RennoTra.EfirFunctions
{
    internal class DaysAfterBreakingRules421Function : BaseFunction
    {
        private readonly IRule421Provider _rule421Provider;
        private readonly IFinToolCache _fintoolCache;

        public DaysAfterBreakingRules421Function(FunctionRequirements requirements, IRule421Provider rule421Provider, IFinToolCache fintoolCache)
            : base(requirements)
        {
            _rule421Provider = rule421Provider;
            _fintoolCache = fintoolCache;
        }

        [ExcelFunction(Description = "Количество дней с момента прекращения действия правил классификации 421-П",
            Category = "EFIR Functions",
            IsVolatile = false)]
        public object DaysAfterBreakingRules421([RennoTraArgument(Name = "Isin", Description = "ISIN или RegCode инструмента")] string isin,
            [RennoTraArgument(Type = typeof(DateTime), Name = "Date", Description = "Дата расчета")] object date,
            [RennoTraArgument(Name = "Use Frozen Dates", Default = true, Description = "(необязательный) Учитывать ли даты заморозки (Да - по умолчанию)")] object useFrozenDates,
            [RennoTraArgument(Type = typeof(string), Name = "Country", Default = null, Description = "(необязательный) Двухбуквенный регистронезависимый код страны ", AllowReference = true)] object country,
            [RennoTraArgument(Name = "VLA Edition", Default = "old", Acceptable = new object[] { "old", "new", "421-П", "421-П (New)" }, Description = "(необязательный) Редакция 421-П (old (по умолчанию), new)", AllowReference = true)] object vlaEdition,
            [RennoTraArgument(Name = "IR_PD Level", Type = typeof(int), Default = null, Description = "(необязательный) Уровень вероятности дефолта при использовании ПВР.\r\nПринимает целые положительные значения.", AllowReference = true)] object irPdLevel,
            [RennoTraArgument(Name = "Use frozen max 30d loss", Type = typeof(bool), Default = false, Description = "(необязательный) Флаг использования значения обесценивания на 18.02.2022, по умолчанию ЛОЖЬ", AllowReference = true)] object useFrozenMax30dLoss,
            [RennoTraArgument(Name = "Max 30d Loss Source Name", Default = null, Description = "(необязательный) Наименование источника данных, по которым рассчитаны значения обесценения (main, pcnrd, rudip, moex)", Acceptable = new object[] { "main", "pcnrd", "rudip", "moex" }, Type = typeof(string))] string max30dLossSourceName,
            [RennoTraArgument(Name = "Force Ifrs lvl 1", Type = typeof(bool), Default = false, Description = "(необязательный) Считать инструменты принадлежащими уровню 1 по МСФО, по умолчанию ЛОЖЬ", AllowReference = true)] object forceIfrsLvl1)
        {
            // Parses the nine arguments against their attributes; any parsing error ends the call
            // through ErrorReport before the cache or provider is touched.
            var prepared = PrepareParsedCall(
                MethodBase.GetCurrentMethod(),
                isin, date, useFrozenDates, country, vlaEdition, irPdLevel, useFrozenMax30dLoss, max30dLossSourceName, forceIfrsLvl1);

            if (prepared.HasError)
                return ErrorReport(prepared);

            // An identifier missing from the fin-tool cache only adds a warning; unlike the
            // capital-adequacy function, the call still goes on to the provider.
            if (!_fintoolCache.TryFindItem(new TypedId(isin), out var _))
            {
                InvalidInstrumentIdErrorAsWarning(prepared, isin, "Isin");
            }

            // The provider validates the prepared arguments; when it rejects them, the errors
            // recorded on prepared are reported and GetData is never called.
            if (!_rule421Provider.ParseArguments(prepared))
            {
                return ErrorReport(prepared);
            }

            return ReturnCall(prepared, () =>
            {
                var data = _rule421Provider.GetData(prepared);
                // Null data, or a days value that boxes to null, becomes #VALUE!; the cast to
                // object lets ?? combine the value with the Excel error type.
                return (object)data?.GetDaysValue() ?? ExcelError.ExcelErrorValue;
            });
        }
    }
}
