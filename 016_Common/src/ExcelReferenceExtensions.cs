using System.Linq;

namespace Common
{
    /// <summary>
    /// Перевод номера колонки листа (с нуля) в её буквенное имя и обратно: 0 - "A", 25 - "Z", 26 - "AA"
    /// </summary>
    public static class ExcelReferenceExtensions
    {
        public static string DecimalToAny(this int number)
        {
            var name = string.Empty;
            for (++number; number > 0; number = (number - 1) / 26)
            {
                name = (char)('A' + (number - 1) % 26) + name;
            }
            return name;
        }

        /// <summary>
        /// Номер колонки (с нуля) по её буквенному имени; <paramref name="defaultValue"/>, если это не имя колонки
        /// </summary>
        public static int AnyToDecimal(this string name, int defaultValue)
        {
            name = name?.ToUpperInvariant();
            if (string.IsNullOrEmpty(name) || !name.All(c => c >= 'A' && c <= 'Z'))
            {
                return defaultValue;
            }
            return name.Aggregate(0, (number, c) => number * 26 + c - 'A' + 1) - 1;
        }
    }
}
