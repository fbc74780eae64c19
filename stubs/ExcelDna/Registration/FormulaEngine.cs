// Part of the Excel-DNA stand-in: calculates the formulas of the in-memory Excel that call
// registered worksheet functions, e.g. =EFIR.FUNC("X", A1, 2, TRUE, OTHER(B2:C3)), and Excel's SUM.
// Excel's other functions and operators are not rebuilt: a formula of another form gives #NAME?.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using ExcelDna.Integration;
using NetOffice.ExcelApi;

namespace ExcelDna.Registration
{
    internal static class FormulaEngine
    {
        private static readonly Regex Call = new Regex(@"^\s*([\p{L}_][\p{L}\d_.]*)\s*\((.*)\)\s*$", RegexOptions.Singleline);

        /// <summary>The value the cell shows: the function's result (the top-left item of an array), as the cell keeps it.</summary>
        public static object Evaluate(Range cell)
        {
            var result = Eval(((string)cell.Formula).Substring(1), cell);
            if (result is object[,] a) result = a.Length == 0 ? ExcelEmpty.Value : a[a.GetLowerBound(0), a.GetLowerBound(1)];
            if (result is ExcelReference r) result = r.GetValue() is object[,] v ? v[0, 0] : r.GetValue();
            return Values.ToCell(result);
        }

        private static object Eval(string text, Range cell)
        {
            var m = Call.Match(text);
            // Excel's SUM, which the totals of the add-in's templates use (recalculated by their macros).
            if (m.Success && m.Groups[1].Value.Equals("SUM", StringComparison.OrdinalIgnoreCase))
                return Split(m.Groups[2].Value).Select(arg => Argument(arg.Trim(), cell, false))
                    .SelectMany(v => v is object[,] a ? a.Cast<object>() : new[] { v }).OfType<double>().Sum();
            if (!m.Success || !ExcelRegistration.Functions.TryGetValue(m.Groups[1].Value, out var f)) return ExcelError.ExcelErrorName;
            var args = Split(m.Groups[2].Value).Select((arg, i) =>
            {
                var allowReference = i < f.ParameterRegistrations.Count && f.ParameterRegistrations[i].ArgumentAttribute.AllowReference;
                return Argument(arg.Trim(), cell, allowReference);
            }).ToArray();
            return f.Invoke(cell, args);
        }

        private static object Argument(string arg, Range cell, bool allowReference)
        {
            if (arg.Length == 0) return ExcelMissing.Value;
            if (arg.StartsWith("\"") && arg.EndsWith("\"") && arg.Length > 1) return arg.Substring(1, arg.Length - 2).Replace("\"\"", "\"");
            if (arg.Equals("TRUE", StringComparison.OrdinalIgnoreCase)) return true;
            if (arg.Equals("FALSE", StringComparison.OrdinalIgnoreCase)) return false;
            if (double.TryParse(arg, NumberStyles.Float, CultureInfo.InvariantCulture, out var d)) return d;
            if (Call.IsMatch(arg)) return Eval(arg, cell);
            var range = cell.Application.ResolveAddress(arg, cell.S);
            if (range == null) return ExcelError.ExcelErrorName;
            var reference = Host.Reference(range);
            return allowReference ? reference : reference.GetValue();
        }

        /// <summary>Splits at the commas outside quotes and brackets.</summary>
        private static IEnumerable<string> Split(string args)
        {
            if (args.Trim().Length == 0) yield break;
            int depth = 0, start = 0;
            var quoted = false;
            for (var i = 0; i < args.Length; i++)
            {
                var ch = args[i];
                if (ch == '"') quoted = !quoted;
                else if (quoted) continue;
                else if (ch == '(' || ch == '{') depth++;
                else if (ch == ')' || ch == '}') depth--;
                else if (ch == ',' && depth == 0) { yield return args.Substring(start, i - start); start = i + 1; }
            }
            yield return args.Substring(start);
        }
    }
}
