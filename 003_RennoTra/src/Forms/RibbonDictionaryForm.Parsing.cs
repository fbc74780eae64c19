/*
 * Text helpers for the fixed-width tables in the description pane.
 */
using Common;
using RennoTra.Models.UI;
using System;
using System.Linq;

namespace RennoTra.Forms
{
    partial class RibbonDictionaryForm
    {
        internal static string NoneIfEmpty(string members)
        {
            return members.Is() ? members : "Нет";
        }

        /// <summary>
        /// Pads text to maxLen + 5 characters, so "abc" with maxLen 12 gets 14 spaces (17
        /// characters). Longer text is left as is, and null counts as length 0.
        /// </summary>
        internal static string PadColumn(string text, int maxLen)
        {
            return text + new string(' ', Math.Max(maxLen - (text?.Length ?? 0) + 5, 0));
        }
    }
}
