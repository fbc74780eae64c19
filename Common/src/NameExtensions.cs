/*
 * Reads where Excel defined names point. SplitName strips the leading '=' from a name's formula
 * text and parses the rest with Address.FromString. It returns null for empty text or text without
 * '='. FirstColumnName takes the relative A1 address of the referred range and returns the part
 * before the first colon.
 */
using System;
using System.Linq;
using NetOffice.ExcelApi;

namespace Common
{
    public static class NameExtensions
    {
        public static Address SplitName(this Name name)
        {
            if (string.IsNullOrEmpty(name.Value))
                return null;
            if (name.Value[0] != '=')
                return null;
            return Address.FromString(name.Value.Substring(1));
        }

        /// <summary>
        /// Возвращает адрес первой колонки, выбранной именем.
        /// </summary>
        internal static string FirstColumnName(this Name name)
        {
            if (name == null)
                return default;
            // Names that do not refer to a range yield null.
            if (!(name.RefersToRange is Range range))
                return default;
            var address = range.Address(false, false);
            if (address == null)
                return default;
            // For "B2:D10" this returns "B2"; a single-cell address such as "C5" is returned
            // unchanged.
            return address.Split(':').FirstOrDefault();
        }
    }
}
