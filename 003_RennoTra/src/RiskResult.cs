/*
 * Collects 25 market-risk totals from named workbook ranges and writes them as
 * label;value;thousands lines. RiskResultLoader.LoadFrom looks up each value by the local name of
 * an Excel Name, falling back to zero. RiskResult.WriteTo prints the values in a fixed order:
 * three groups of seven indicators, then four more.
 */
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

using NetOffice.ExcelApi;

namespace RennoTra
{
    class RiskResult
    {
        /// <summary>
        /// Properties ending in 0, 1 and 2 are loaded from range names with no suffix, _1 and _2,
        /// and are written under labels ending _0, _1 and _2.
        /// </summary>
        public double Pr0 { get; set; }
        public double Opr0 { get; set; }
        public double Prs0 { get; set; }
        public double Fr0 { get; set; }
        public double Ofr0 { get; set; }
        public double Sfr0 { get; set; }
        public double Rr0 { get; set; }
        public double Pr1 { get; set; }
        public double Opr1 { get; set; }
        public double Prs1 { get; set; }
        public double Fr1 { get; set; }
        public double Ofr1 { get; set; }
        public double Sfr1 { get; set; }
        public double Rr1 { get; set; }
        public double Pr2 { get; set; }
        public double Opr2 { get; set; }
        public double Prs2 { get; set; }
        public double Fr2 { get; set; }
        public double Ofr2 { get; set; }
        public double Sfr2 { get; set; }
        public double Rr2 { get; set; }
        public double ValRisk { get; set; }
        public double Tr { get; set; }
        public double Otr { get; set; }
        public double Dtr { get; set; }

        /// <summary>
        /// Writes 25 lines in a fixed order, one per property, with no header line.
        /// </summary>
        public void WriteTo(TextWriter writer)
        {
            void WriteCsvLine(string name, double value)
            {
                // Divides by 1000 and rounds to a whole number with invariant formatting:
                // 1234567.891 gives 1235.
                var roubles = (value / 1000).ToString("F0", CultureInfo.InvariantCulture);

                // The same value unscaled, with four decimals and a dot separator: 1234567.891
                // gives 1234567.8910.
                var percent = value.ToString("F4", CultureInfo.InvariantCulture);

                // Field order is label, the four-decimal value, then the thousands figure.
                writer.WriteLine($"{name};{percent};{roubles}");
            }

            WriteCsvLine("PR_0", Pr0);
            WriteCsvLine("OPR_0", Opr0);
            WriteCsvLine("PRS_0", Prs0);
            WriteCsvLine("FR_0", Fr0);
            WriteCsvLine("OFR_0", Ofr0);
            WriteCsvLine("SFR_0", Sfr0);
            WriteCsvLine("RR_0", Rr0);
            WriteCsvLine("PR_1", Pr1);
            WriteCsvLine("OPR_1", Opr1);
            WriteCsvLine("PRS_1", Prs1);
            WriteCsvLine("FR_1", Fr1);
            WriteCsvLine("OFR_1", Ofr1);
            WriteCsvLine("SFR_1", Sfr1);
            WriteCsvLine("RR_1", Rr1);
            WriteCsvLine("PR_2", Pr2);
            WriteCsvLine("OPR_2", Opr2);
            WriteCsvLine("PRS_2", Prs2);
            WriteCsvLine("FR_2", Fr2);
            WriteCsvLine("OFR_2", Ofr2);
            WriteCsvLine("SFR_2", Sfr2);
            WriteCsvLine("RR_2", Rr2);
            WriteCsvLine("VALRISK", ValRisk);
            WriteCsvLine("TR", Tr);
            WriteCsvLine("OTR", Otr);
            WriteCsvLine("DTR", Dtr);
        }
    }

    static class RiskResultLoader
    {
        /// <summary>
        /// Each of the 25 properties below triggers its own linear scan of names.
        /// </summary>
        public static RiskResult LoadFrom(List<Name> names)
        {
            double RangeValue(string name)
            {
                // Takes the first name whose local name matches exactly; a missing name, or one
                // without a range, gives null.
                var value = names.FirstOrDefault(n => n.NameLocal == name)?.RefersToRange?.Value2;
                // Only a single numeric cell yields a boxed double. Null, text, or a multi-cell
                // range (whose Value2 is an array) all fall back to 0.0, so an absent value cannot
                // be told from a real zero.
                return value as double? ?? 0.0;
            }

            return new RiskResult
            {
                Pr0 = RangeValue("Процентный_риск"),
                Opr0 = RangeValue("Общий_процентный_риск"),
                Prs0 = RangeValue("Специальный_процентный_риск"),
                Fr0 = RangeValue("Фондовый_риск"),
                Ofr0 = RangeValue("Общий_фондовый_риск"),
                Sfr0 = RangeValue("Специальный_фондовый_риск"),
                Rr0 = RangeValue("Рыночный_риск"),
                Pr1 = RangeValue("Процентный_риск_1"),
                Opr1 = RangeValue("Общий_процентный_риск_1"),
                Prs1 = RangeValue("Специальный_процентный_риск_1"),
                Fr1 = RangeValue("Фондовый_риск_1"),
                Ofr1 = RangeValue("Общий_фондовый_риск_1"),
                Sfr1 = RangeValue("Специальный_фондовый_риск_1"),
                Rr1 = RangeValue("Рыночный_риск_1"),
                Pr2 = RangeValue("Процентный_риск_2"),
                Opr2 = RangeValue("Общий_процентный_риск_2"),
                Prs2 = RangeValue("Специальный_процентный_риск_2"),
                Fr2 = RangeValue("Фондовый_риск_2"),
                Ofr2 = RangeValue("Общий_фондовый_риск_2"),
                Sfr2 = RangeValue("Специальный_фондовый_риск_2"),
                Rr2 = RangeValue("Рыночный_риск_2"),
                ValRisk = RangeValue("Валютный_риск"),
                Tr = RangeValue("Товарный_риск"),
                Otr = RangeValue("Общий_товарный_риск"),
                Dtr = RangeValue("Дополнительный_товарный_риск"),
            };
        }
    }
}
