/*
 * Exposes an Excel function that returns the exchange rate between two short currency codes on a
 * given date. PrepareParsedCall converts the arguments into the typed values declared by
 * RennoTraArgument. The injected rate provider is then queried, and the rate or an error message
 * becomes the cell result.
 */
#nullable enable

namespace RennoTra.EfirFunctions
{
    using global::Common;
    using RennoTra.Models;
    using RennoTra.Providers;
    using RennoTra.UI;
    using ExcelDna.Integration;
    using System;
    using System.Reflection;
    using System.Threading.Tasks;

    class EfirCurrencyRateFunction : BaseFunction
    {
        /// <summary>
        /// The single source of rates; it is queried once per calculation.
        /// </summary>
        private readonly ICurrencyRateProvider _currencyRateProvider;

        public EfirCurrencyRateFunction(FunctionRequirements requirements, ICurrencyRateProvider currencyRateProvider)
            : base(requirements)
        {
            _currencyRateProvider = currencyRateProvider;
        }

        /// <summary>
        /// The date parameter is declared as DateTime? with a null default, so omitting it in Excel
        /// leaves it null.
        /// </summary>
        [ExcelFunction(Description = "Курс валюты", Category = "EFIR Functions", IsVolatile = false, IsMacroType = false)]
        public object EfirCurrencyRate
            (
                [RennoTraArgument(Type = typeof(string), Name = "Currency From", Description = "Короткий код исходной валюты")] object currencyFrom,
                [RennoTraArgument(Type = typeof(string), Name = "Currency To", Description = "Короткий код целевой валюты")] object currencyTo,
                [RennoTraArgument(Type = typeof(DateTime?), Name = "Date", Description = "Дата")] [System.ComponentModel.DefaultValue(null!)] object date
            )
        {
            // Arguments are parsed into the types declared in RennoTraArgument; the names used in
            // ArgValue must match the parameter names.
            var prepared = PrepareParsedCall(MethodBase.GetCurrentMethod()!,
            [
                currencyFrom, currencyTo, date
            ]);

            // Parsing errors are routed through ErrorReport(prepared) rather than returned as a
            // raw error object.
            if (prepared.HasError)
                return ErrorReport(prepared);

            return ReturnCall(prepared, () =>
            {
                // A missing date falls back to today's date after ToUnspecified. The async lookup
                // is waited on synchronously so the lambda yields a value.
                var res = Task.Run(async () => await _currencyRateProvider.GetCurrencyRateAsync(
                                                                    prepared.ArgValue<string>("currencyFrom"),
                                                                    prepared.ArgValue<string>("currencyTo"),
                                                                    prepared.ArgValue<DateTime?>("date") ?? DateTime.Today.ToUnspecified())).Result;
                // A result without a value becomes a fixed error message instead of a number.
                if(!res.HasValue)
                    return GenericError(prepared, $"Не удалось получить курс валют");

                return res.Value;
            });
        }
    }
}
