/*
 * Extension methods that read a coupon forecast argument into numbers and check it against the
 * coupon binding. ParseForecast fills Forecasts from CouponForecast. A scalar is accepted at once,
 * while other values go on to ParseValues, which parses CouponBinding as dates or coupon numbers
 * and stores them. GetForecast and GetBinding turn these back into semicolon-joined invariant
 * text.
 */
using Common;
using BridaZo.Common.Extensions;
using System;
using System.Globalization;
using System.Linq;

namespace RennoTra.Providers
{
    public static class Forecast
    {
        public static bool ParseForecast(this IForecast forecast)
        {
            // The cast throws unless forecast is an ExcelInvokeParams, and errors are recorded on
            // it through SetGenericError.
            var args = (ExcelInvokeParams)forecast;
            // Если это скалярное double
            if (args.TryParse<double>(forecast.CouponForecast, out double cf))
            {
                // A single value skips ParseValues, so CouponBinding is neither checked nor copied
                // into CouponNumbers or CouponDates.
                forecast.Forecasts = new[] { cf };
                return true; // признак принятия 
            }
            // Массив double
            else if (args.TryParse<double[]>(forecast.CouponForecast, out double[] cfs))
            {
                forecast.Forecasts = cfs;
            }
            else
            {
                // Если строка, но дальше не удалось распарсить
                if (args.TryParse<string>(forecast.CouponForecast, out string cfst)
                    && cfst.Is())
                {
                    // то ошибка
                    return args.SetGenericError("В аргумент Coupon Forecast передано неверное значение: " + cfst);
                }
            }

            // Reached for an array, or when the value is neither a number, an array nor a string
            // accepted by Is(); in that case Forecasts keeps its earlier value.
            var error = ParseValues(forecast);

            // True when there is no error; otherwise the message is recorded and SetGenericError's
            // return value is passed back.
            return error.IsNone() || args.SetGenericError(error);
        }

        public static string GetForecast(this IForecast forecast)
        {
            string separator = ";";
            // Each value gets six decimals and a dot separator, e.g. {1.5, 2} gives
            // "1.500000;2.000000"; a null forecast or Forecasts gives an empty string.
            return string.Join(separator, forecast?.Forecasts?.Select(d => d.ToString("F6", CultureInfo.InvariantCulture)) ?? Enumerable.Empty<string>());
        }

        public static string GetBinding(this IForecast forecast)
        {
            if (forecast == null) return null;
            // Coupon numbers take priority over dates, and dates use the round-trip "O" format.
            if (forecast.CouponNumbers.HasAny())
                return string.Join(";", forecast.CouponNumbers.Select(n => n.ToString("D", CultureInfo.InvariantCulture)));
            if (forecast.CouponDates.HasAny())
                return string.Join(";", forecast.CouponDates.Select(dt => dt.ToString("O")));
            return null;
        }

        /// <summary>
        /// Парсит переменные и заполняет соответствующие свойства
        /// </summary>
        /// <param name="forecast"></param>
        /// <returns></returns>
        public static string ParseValues(this IForecast forecast)
        {
            // Ошибки возвращают сообщение об ошибке, успех возвращает null

            // если указан прогноз то обязательно должны быть указаны даты купонов или их номера
            var forecasts = forecast.Forecasts;
            // With no forecasts the binding is not parsed, and CouponNumbers and CouponDates keep
            // their values.
            if (!forecasts.HasAny()) return null;

            // A date binding must match the forecast count unless its first date has a year of
            // 1950 or earlier; e.g. three forecasts with two later dates fail.
            if (BaseParamsParser.TryParse<DateTime[]>(forecast.CouponBinding, out var cd) &&
                forecasts.Length != cd.Length && cd[0].Year > 1950)
                return "Параметры Coupon Forecast и Coupon Binding должны иметь одинаковый размер или содержать только одно значение";

            if (BaseParamsParser.TryParse<int[]>(forecast.CouponBinding, out var cn) &&
                forecasts.Length != cn.Length)
                return "Параметры Coupon Forecast и Coupon Binding должны иметь одинаковый размер или содержать только одно значение";

            // Each property gets whatever its TryParse call produced, whether or not that parse
            // succeeded.
            forecast.CouponNumbers = cn;
            forecast.CouponDates = cd;
            
            return null;
        }
    }
}
