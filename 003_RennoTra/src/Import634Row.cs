/*
 * Maps one row of an imported report, each column property bound by ExcelColumn, and classifies
 * it. Computed flags mark total, capital, own-funds and "constitutes" rows. HasCurrency holds only
 * for a row with a currency, at least one position and none of those markers. PositionValue merges
 * the long and short columns into one signed amount.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Common;

namespace RennoTra
{
    internal class Import634Row
    {
        [ExcelColumn(-1, "1")]
        public string Number { get; set; }

        [ExcelColumn(-1, "2")]
        public string Currency { get; set; }

        [ExcelColumn(-1, "3")]
        public decimal? Balance { get; set; }

        [ExcelColumn(-1, "4")]
        public decimal? Spot { get; set; }

        [ExcelColumn(-1, "5")]
        public decimal? Urgent { get; set; }

        [ExcelColumn(-1, "6")]
        public decimal? Optional { get; set; }

        [ExcelColumn(-1, "7")]
        public decimal? Guarant { get; set; }

        [ExcelColumn(-1, "12")]
        public decimal? Rate { get; set; }

        [ExcelColumn(-1, "13")]
        public decimal? LongPositions { get; set; }

        [ExcelColumn(-1, "14")]
        public decimal? ShortPositions { get; set; }

        public bool NoCurrency => Currency.IsNone();

        /// <summary>
        /// Matches by substring on the upper-cased currency text, so "Итого" and "в т.ч." both
        /// count as total rows.
        /// </summary>
        public bool IsTotalRow
        {
            get
            {
                if (NoCurrency) return false;

                var currencyName = CurrencyName;
                return    currencyName.Contains("ИТОГО ВО ВСЕХ ИНОСТРАННЫХ ВАЛЮТАХ И ДРАГ.") // ОЕЗ-17376
                       || currencyName.Contains("В Т.Ч.") 
                       || currencyName.Contains("В ТОМ ЧИСЛЕ") 
                       || currencyName.Contains("ИТОГО");
            }
        }
        
        /// <summary>
        /// Uses an exact match against the marker set, unlike the substring checks in IsTotalRow; a
        /// null name gives false.
        /// </summary>
        internal bool IsCapitalRow => _capitalMarkers.Contains(CurrencyName);
        internal bool IsOwnFundsRow => NumberContains("СОБСТВЕННЫЕ СРЕДСТВА(КАПИТАЛ) НА"); 
        public decimal OwnFundsFromNumber()
        {
            // Expects a space, a dd.dd. token ending in two to four digits, a space, then digits,
            // dots or commas that end the text. For example, "X 12.34.56 1500,25" captures
            // "1500,25"; with no match the result is zero.
            var match = Regex.Match(Number, @" \d\d\.\d\d\.\d{2,4} ([\d\.,]+)$");
            if (!match.Success) return decimal.Zero;
            return BaseParamsParser.Parse<decimal>(match.Groups[1].Value, decimal.Zero);
        }
        
        internal bool IsConstitutesRow => NumberContains("СОСТАВЛЯЮТ");
        internal bool NoPositions => !LongPositions.HasValue && !ShortPositions.HasValue;
        internal bool HasCurrency => !NoPositions && 
                                     !IsCapitalRow && 
                                     !IsOwnFundsRow && 
                                     !IsConstitutesRow && 
                                     !IsTotalRow && 
                                     !NoCurrency;

        internal string CurrencyName => Currency?.ToUpper();

        /// <summary>
        /// Spaces are removed from both sides, so a Number with a space before the bracket still
        /// matches the IsOwnFundsRow token.
        /// </summary>
        private bool NumberContains(string token) => ContainsIgnoreSpaces(Number ?? "", token);

        private static bool ContainsIgnoreSpaces(string source, string token) => source.ToUpper().Replace(" ", "").Contains(token.ToUpper().Replace(" ", ""));
        /// <summary>
        /// A positive long position wins; otherwise the short value is returned as a negative
        /// magnitude. Long 100 gives 100, a null long with short 40 or -40 gives -40, and both null
        /// gives 0.
        /// </summary>
        internal decimal? PositionValue => LongPositions > 0 ? LongPositions : -Math.Abs(ShortPositions.HasValue ? ShortPositions.Value : decimal.Zero);

        private static readonly HashSet<string> _capitalMarkers = new HashSet<string>
        {
            "СОБСТВЕННЫЕ СРЕДСТВА (КАПИТАЛ) (ТЫС.РУБ.)",
            "СОБСТВЕННЫЕ СРЕДСТВА (КАПИТАЛ)",
            "КАПИТАЛ"
        };
    }
}
