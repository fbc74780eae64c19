/*
 * Converts a two-column sheet range into portfolio records, with the code in the first column and
 * the quantity in the second. FromArray is an iterator, so its format checks and ArgumentException
 * throws happen only when enumeration starts, not at the call.
 */
using System;
using System.Collections.Generic;
using Common;

namespace RennoTra.Providers
{
    internal class PortfolioRecord
    {
        public long Fintoolid { get; set; }

        public string Code { get; private set; }

        public long Quantity { get; private set; }

        internal static IEnumerable<PortfolioRecord> FromArray(object array)
        {
            if (!(array is object[,] parsedArray))
            {
                throw new ArgumentException($"Аргумент array имеет неправильный формат: {array}", nameof(array));
            }

            var cols = parsedArray.GetLength(1);
            if (cols != 2)
            {
                throw new ArgumentException($"Аргумент array имеет неправильный формат, должно быть две колонки, а по факту: {cols}", nameof(array));
            }

            // Walks the array by its own bounds, so ranges whose lower bound is 1 or 0 are both
            // covered. Rows whose quantity or code fails to parse are skipped without error. Only
            // Code and Quantity are filled.
            for (var rowIndex = parsedArray.GetLowerBound(0); rowIndex <= parsedArray.GetUpperBound(0); rowIndex++)
            {
                var i = parsedArray.GetLowerBound(1);
                if (BaseParamsParser.TryParse<long>(parsedArray[rowIndex, i + 1], out var qnt) &&
                    BaseParamsParser.TryParse<string>(parsedArray[rowIndex, i], out var code))
                {
                    yield return new PortfolioRecord
                    {
                        Code = code,
                        Quantity = qnt
                    };
                }
            }
        }
    }
}
