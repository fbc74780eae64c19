/*
 * Reads risk-portfolio rows from a worksheet into a struct of 24 nullable fields and writes them
 * out as semicolon-separated text. LoadFrom walks rows from the fifth down to the last used row of
 * column A, copying fixed columns into each field. The extension methods write a header and then
 * one line per row, in header order, quoting any value that holds a semicolon or double quote. A
 * new field needs a matching cell read, list entry and header column, all in the same position, or
 * the output columns shift.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

using NetOffice.ExcelApi;

using Common;

namespace RennoTra
{
    /// <summary>
    /// A struct, so each yielded row is a copy and assignments to one copy never reach another.
    /// </summary>
    public struct RiskPortfolioRow
    {
        /// <summary>
        /// Column A, read as text; a numeric cell gives null because Value2 then holds a double.
        /// </summary>
        public string SecurityId { get; set; }
        /// <summary>
        /// Column B; text or empty cells give null, since only a boxed double passes the as cast.
        /// </summary>
        public double? Cost { get; set; }
        /// <summary>
        /// Column C, read through Value rather than Value2 so a date cell arrives as DateTime.
        /// Value2 would give the serial number as a double, which this cast would turn into null.
        /// </summary>
        public DateTime? DateEnd { get; set; }
        /// <summary>
        /// Column H; columns D to G are skipped.
        /// </summary>
        public double? MarketRisk { get; set; }
        public string ToolType { get; set; }
        public string ShortName { get; set; }
        public string Issuer { get; set; }
        public string Currency { get; set; }
        public string SubordBond { get; set; }
        /// <summary>
        /// Column T, read through Value for the same reason as DateEnd.
        /// </summary>
        public DateTime? UrgencyGroupDate { get; set; }
        /// <summary>
        /// Column U; V to Y are skipped.
        /// </summary>
        public string UrgencyGroup { get; set; }
        /// <summary>
        /// This and the next seven fields, the two risk groups with their rationales, coefficients
        /// and special percent risks, come from columns Z to AG.
        /// </summary>
        public string RiskGroup1 { get; set; }
        public string RationaleRiskGroup1 { get; set; }
        public double? CoefficientRiskGroup1 { get; set; }
        public double? SpecialPercentRisk1 { get; set; }
        public string RiskGroup2 { get; set; }
        public string RationaleRiskGroup2 { get; set; }
        public double? CoefficientRiskGroup2 { get; set; }
        public double? SpecialPercentRisk2 { get; set; }
        /// <summary>
        /// This and the next four fields come from columns AH to AL, the last columns read.
        /// </summary>
        public double? SpecialFondRisk { get; set; }
        public double? CommonFondRisk { get; set; }
        public double? CommonCommodityRisk { get; set; }
        public double? LongPosition { get; set; }
        public double? ShortPosition { get; set; }

        /// <summary>
        /// A lazy iterator: cells are read while the caller enumerates, not when LoadFrom is
        /// called.
        /// </summary>
        public static IEnumerable<RiskPortfolioRow> LoadFrom(Worksheet sheet)
        {
            var lastRow = sheet.LastRowInColumn("A");

            // Rows 1 to 4 are never read. The bound is inclusive: a last row of 7 yields rows 5, 6
            // and 7, blank ones included as rows of nulls. A bound below 5 yields nothing.
            for (int rowNumber = 5; rowNumber <= lastRow; rowNumber++)
            {
                yield return new RiskPortfolioRow
                {
                    SecurityId = sheet.Cells[rowNumber, 1].Value2 as string,
                    Cost = sheet.Cells[rowNumber, 2].Value2 as double?,
                    DateEnd = sheet.Cells[rowNumber, 3].Value as DateTime?,
                    MarketRisk = sheet.Cells[rowNumber, 8].Value2 as double?,
                    ToolType = sheet.Cells[rowNumber, 15].Value2 as string,
                    ShortName = sheet.Cells[rowNumber, 16].Value2 as string,
                    Issuer = sheet.Cells[rowNumber, 17].Value2 as string,
                    Currency = sheet.Cells[rowNumber, 18].Value2 as string,
                    SubordBond = sheet.Cells[rowNumber, 19].Value2 as string,
                    UrgencyGroupDate = sheet.Cells[rowNumber, 20].Value as DateTime?,
                    UrgencyGroup = sheet.Cells[rowNumber, 21].Value2 as string,
                    RiskGroup1 = sheet.Cells[rowNumber, 26].Value2 as string,
                    RationaleRiskGroup1 = sheet.Cells[rowNumber, 27].Value2 as string,
                    CoefficientRiskGroup1 = sheet.Cells[rowNumber, 28].Value2 as double?,
                    SpecialPercentRisk1 = sheet.Cells[rowNumber, 29].Value2 as double?,
                    RiskGroup2 = sheet.Cells[rowNumber, 30].Value2 as string,
                    RationaleRiskGroup2 = sheet.Cells[rowNumber, 31].Value2 as string,
                    CoefficientRiskGroup2 = sheet.Cells[rowNumber, 32].Value2 as double?,
                    SpecialPercentRisk2 = sheet.Cells[rowNumber, 33].Value2 as double?,
                    SpecialFondRisk = sheet.Cells[rowNumber, 34].Value2 as double?,
                    CommonFondRisk = sheet.Cells[rowNumber, 35].Value2 as double?,
                    CommonCommodityRisk = sheet.Cells[rowNumber, 36].Value2 as double?,
                    LongPosition = sheet.Cells[rowNumber, 37].Value2 as double?,
                    ShortPosition = sheet.Cells[rowNumber, 38].Value2 as double?,
                };
            }
        }
    }

    public static class RiskPortfolioRowExtensions
    {
        /// <summary>
        /// Used with the invariant culture, so the slashes stay literal: 5 March 2021 becomes
        /// 05/03/2021.
        /// </summary>
        private const string DateFormat = "dd/MM/yyyy";

        public static void WriteTo(this RiskPortfolioRow row, StreamWriter writer)
        {
            // Order matches the header written by the sequence overload. Nullable ToString gives
            // an empty string when there is no value. Numbers use the current culture because no
            // provider is passed, so the decimal separator follows machine settings.
            var items = new List<string>
            {
                row.SecurityId,
                row.Cost.ToString(),
                row.DateEnd?.ToString(DateFormat, CultureInfo.InvariantCulture),
                row.MarketRisk?.ToString(),
                row.ToolType,
                row.ShortName,
                row.Issuer,
                row.Currency,
                row.SubordBond,
                row.UrgencyGroupDate?.ToString(DateFormat, CultureInfo.InvariantCulture) ?? "",
                row.UrgencyGroup,
                row.RiskGroup1,
                row.RationaleRiskGroup1,
                row.CoefficientRiskGroup1.ToString(),
                row.SpecialPercentRisk1.ToString(),
                row.RiskGroup2,
                row.RationaleRiskGroup2,
                row.CoefficientRiskGroup2.ToString(),
                row.SpecialPercentRisk2.ToString(),
                row.SpecialFondRisk.ToString(),
                row.CommonFondRisk.ToString(),
                row.CommonCommodityRisk.ToString(),
                row.LongPosition.ToString(),
                row.ShortPosition.ToString(),
            };

            // CsvValue escapes each entry, and the entries are joined with semicolons into one
            // line.
            writer.WriteLine(string.Join(";", items.Select(CsvValue)));
        }

        private static string CsvValue(string value)
        {
            // Absent text cells and dates end up here and become empty fields.
            if (value == null)
            {
                return string.Empty;
            }

            // Only a semicolon or double quote triggers quoting; other text, commas included, is
            // written as is.
            if (value.IndexOf(';') != -1 || value.IndexOf('"') != -1)
            {
                // Quotes are doubled first, then the whole value is wrapped: a;b"c becomes
                // "a;b""c".
                return SurroundWithDoubleQuotes(DuplicateQuotes(value));
            }

            return value;
        }

        private static string DuplicateQuotes(string value) => value.Replace("\"", "\"\"");

        private static string SurroundWithDoubleQuotes(string value) => "\"" + value + "\"";

        /// <summary>
        /// Writes the header even when rows is empty, then one line per row in enumeration order.
        /// With LoadFrom as the source, the sheet is read during this loop.
        /// </summary>
        public static void WriteTo(this IEnumerable<RiskPortfolioRow> rows, StreamWriter writer)
        {
            // 24 column names, in the same order as the list built by the single-row WriteTo.
            writer.WriteLine("ISIN;COST;DATE_END;MARKET_RISK;TOOL_TYPE;" +
                "SHORT_NAME;ISSUER;CURRENCY;SUBORD_BOND;URG_GR_DATE;URG_GR;" +
                "GR1;RAT_GR1;COEF_GR1;SPR1;GR2;RAT_GR2;COEF_GR2;SPR2;" +
                "SFR;OFR;OTR;" +
                "LONG_POS;SHORT_POS");

            foreach (var row in rows)
            {
                row.WriteTo(writer);
            }
        }
    }
}
