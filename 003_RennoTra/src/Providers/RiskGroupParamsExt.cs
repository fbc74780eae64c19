/*
 * Builds the Russian-language error text attached to rows for parameter names an instrument lacks.
 */
using Common;
using Efir.DataHub.Models.Models.Indicator;
using RennoTra.Models;

namespace RennoTra.Providers
{
    public static class RiskGroupParamsExt
    {
        public static string GetIncorrectParamErrorMessage(this string paramName)
            => "У заданного инструмента нет параметра " + paramName + ".";
    }
}
