/*
 * Holds one company's quarterly report. The constructor takes the identifiers, period, money unit
 * and currency, and a flat set of nullable balance, income and cash-flow figures is filled in
 * later through setters. The constructor's checks are the only validation in this class. Every
 * property, including Ogrn, Inn and Currency, has a public setter that accepts any value
 * afterwards.
 */
using System;
using BridaZo.FinancialReportsConverter.Enums;

namespace BridaZo.FinancialReportsConverter.Models
{
    public class MsfoReport
    {
        /// <summary>
        /// Either identifier may be null, but not both; a report with only an INN passes with ogrn
        /// null.
        /// </summary>
        public MsfoReport(Ogrn ogrn, Inn inn, QuarterPeriod quarterPeriod, MoneyUnit moneyUnit, string currency)
        {
            if (ogrn == null && inn == null)
                throw new ArgumentException("At least one of INN or OGRN must be specified");

            Ogrn = ogrn;
            Inn  = inn;

            // Year and quarter are copied out as separate ints, and nothing in this class checks
            // that PeriodQuarter stays within 1 to 4.
            PeriodYear    = quarterPeriod.Year;
            PeriodQuarter = quarterPeriod.Quarter;
            MoneyUnit     = moneyUnit;

            // Currency is checked after the other assignments, but a null or empty value still
            // throws before the object is returned.
            if (string.IsNullOrEmpty(currency))
                throw new ArgumentException("Currency must be specified", nameof(currency));

            Currency = currency;
        }

        public string Currency { get; set; }

        public Ogrn Ogrn { get; set; }

        public Inn Inn { get; set; }

        public int PeriodYear { get; set; }

        public int PeriodQuarter { get; set; }

        public MoneyUnit MoneyUnit { get; set; }

        public decimal?
            CashEquivalents
            {
                get;
                set;
            }

        public decimal? ShortTermInvestments { get; set; }

        public decimal? Inventories { get; set; }

        public decimal? Receivables { get; set; }

        public decimal? OtherCurrentAssets { get; set; }

        /// <summary>
        /// Totals are stored as given; nothing here checks that TotalCurrentAssets, TotalAssets or
        /// TotalLiabilitiesAndEquity agree with the items they sum.
        /// </summary>
        public decimal? TotalCurrentAssets { get; set; }

        public decimal? FixedAssets { get; set; }

        public decimal? OtherNonCurrentAssets { get; set; }

        public decimal? TotalAssets { get; set; }

        public decimal? AccountsPayable { get; set; }

        public decimal? ShortTermLoans { get; set; }

        public decimal? OtherCurrentLiabilities { get; set; }

        public decimal? TotalShortTermLiabilities { get; set; }

        public decimal? LongTermLoans { get; set; }

        public decimal? OtherNonCurrentLiabilities { get; set; }

        public decimal? TotalLiabilities { get; set; }

        public decimal? SharesholderEquity { get; set; }

        public decimal? TotalLiabilitiesAndEquity { get; set; }

        public decimal? ShareMinorityShareholders { get; set; }

        /// <summary>
        /// Amounts are kept as raw numbers; MoneyUnit is stored beside them and is not applied to
        /// them here.
        /// </summary>
        public decimal? Revenue { get; set; }

        public decimal? Ebit { get; set; }

        public decimal? NetIncome { get; set; }

        public decimal? NetIncomeShareholders { get; set; }

        public decimal? Amortization { get; set; }

        public decimal? InterestExpenses { get; set; }

        public decimal? TaxExpenses { get; set; }

        public decimal? ExchangeDifferencies { get; set; }

        public decimal? ShareMinorityShareholders2 { get; set; }

        public decimal? Dividends { get; set; }

        public decimal? AvgIssueVolume { get; set; }

        public decimal? EarnPerShareRub { get; set; }

        public decimal? OperatingExpenses { get; set; }

        public decimal? CashInvestingActivities { get; set; }

        public decimal? ManagementExpenses { get; set; }

        public decimal? CashIncrease { get; set; }

        public decimal? CashBeginPeriod { get; set; }

        public decimal? CashEndPeriod { get; set; }
    }
}
