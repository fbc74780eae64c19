/*
 * Turns an MsfoReport into XML with one ROWSET that holds a single ROW, written in windows-1251 to
 * a caller-owned stream. WriteXml copies the report's fields into ROW, with each nullable number
 * turned into a string, or into null when it has no value. GetCodes supplies the INN/OGRN
 * identifier arrays and GetMultiplier turns the money unit into a numeric factor. The static
 * constructor registers code-page encodings so that the shared writer settings can resolve
 * windows-1251.
 */
using System.IO;
using System.Text;
using System;
using BridaZo.FinancialReportsConverter.Extensions;
using System.Xml;
using System.Xml.Serialization;
using BridaZo.FinancialReportsConverter.Models;
using BridaZo.FinancialReportsConverter.Enums;

namespace BridaZo.FinancialReportsConverter
{
    public class MsfoXmlWriter
    {
        /// <summary>
        /// This runs before any instance is built, so it runs before the _settings initializer
        /// calls Encoding.GetEncoding("windows-1251"); on .NET Core that lookup fails unless the
        /// code-pages provider is registered.
        /// </summary>
        static MsfoXmlWriter()
        {
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
        }

        /// <summary>
        /// Fills one ROW from the report and serializes it straight into the stream; a report with
        /// an unsupported MoneyUnit throws from GetMultiplier before anything is written.
        /// </summary>
        public void WriteXml(MsfoReport report, Stream stream)
        {
            // Inn and Ogrn are passed as strings, or as null when the report has none, so GetCodes
            // can choose which identifier elements to emit.
            var (codes, codesNames) = GetCodes(report.Inn?.ToString(), report.Ogrn?.ToString());
            // Items and ItemsElementName are parallel arrays: the name at each index tells the
            // serializer which element the value at the same index becomes.
            var row = new ROWSETROW
            {
                Items = codes,
                ItemsElementName = codesNames,
                MONEY_UNIT = GetMultiplier(report.MoneyUnit),
                PERIOD_QUARTER = report.PeriodQuarter,
                PERIOD_YEAR = report.PeriodYear,
                CURRENCY = report.Currency,
                AMORTIZATION = report.Amortization.HasValue ? (report.Amortization.Value).ToString() : null,
                AVG_ISSUE_VOLUME = report.AvgIssueVolume.HasValue ? (report.AvgIssueVolume.Value).ToString() : null,
                CASH_BEGIN_PERIOD = report.CashBeginPeriod.HasValue ? (report.CashBeginPeriod.Value).ToString() : null,
                CASH_END_PERIOD = report.CashEndPeriod.HasValue ? (report.CashEndPeriod.Value).ToString() : null,
                CASH_EQUIVALENTS = report.CashEquivalents.HasValue ? (report.CashEquivalents.Value).ToString() : null,
                CASH_FINANCIAL_ACTIVITIES = report.ManagementExpenses.HasValue ? (report.ManagementExpenses.Value).ToString() : null,
                CASH_INCREASE = report.CashIncrease.HasValue ? (report.CashIncrease.Value).ToString() : null,
                CASH_INVESTING_ACTIVITIES = report.CashInvestingActivities.HasValue ? (report.CashInvestingActivities.Value).ToString() : null,
                CASH_OPERATING_ACTIVITIES = report.OperatingExpenses.HasValue ? (report.OperatingExpenses.Value).ToString() : null,
                DIVIDENDS = report.Dividends.HasValue ? (report.Dividends.Value).ToString() : null,
                EARN_PER_SHARE_RUB = report.EarnPerShareRub.HasValue ? (report.EarnPerShareRub.Value).ToString() : null,
                EBIT = report.Ebit.HasValue ? (report.Ebit.Value).ToString() : null,
                EXCHANGE_DIFFERENCES = report.ExchangeDifferencies.HasValue ? (report.ExchangeDifferencies.Value).ToString() : null,
                INCOME_TAX_EXPENSE = report.TaxExpenses.HasValue ? (report.TaxExpenses.Value).ToString() : null,
                INTEREST_EXPENSE = report.InterestExpenses.HasValue ? (report.InterestExpenses.Value).ToString() : null,
                INVENTORIES = report.Inventories.HasValue ? (report.Inventories.Value).ToString() : null,
                LIABILITIES = report.AccountsPayable.HasValue ? (report.AccountsPayable.Value).ToString() : null,
                LONG_TERM_LOANS = report.LongTermLoans.HasValue ? (report.LongTermLoans.Value).ToString() : null,
                NET_INCOME = report.NetIncome.HasValue ? (report.NetIncome.Value).ToString() : null,
                NET_INCOME_SHAREHOLDERS = report.NetIncomeShareholders.HasValue ? (report.NetIncomeShareholders.Value).ToString() : null,
                OTHER_ASSETS = report.TotalAssets.HasValue ? (report.TotalAssets.Value).ToString() : null,
                OTHER_CURRENT_ASSETS = report.OtherCurrentAssets.HasValue ? (report.OtherCurrentAssets.Value).ToString() : null,
                OTHER_CURRENT_LIABILITIES = report.OtherCurrentLiabilities.HasValue ? (report.OtherCurrentLiabilities.Value).ToString() : null,
                OTHER_NON_CURRENT_ASSETS = report.OtherNonCurrentAssets.HasValue ? (report.OtherNonCurrentAssets.Value).ToString() : null,
                OTHER_NON_CURRENT_LIABILITIES = report.OtherNonCurrentLiabilities.HasValue ? (report.OtherNonCurrentLiabilities.Value).ToString() : null,
                PROP_PLANT_EQUIP = report.FixedAssets.HasValue ? (report.FixedAssets.Value).ToString() : null,
                RECEIVABLES = report.Receivables.HasValue ? (report.Receivables.Value).ToString() : null,
                REVENUE = report.Revenue.HasValue ? (report.Revenue.Value).ToString() : null,
                SHARE_MINORITY_SHAREHOLDERS = report.ShareMinorityShareholders.HasValue ? (report.ShareMinorityShareholders.Value).ToString() : null,
                SHARE_MINORITY_SHAREHOLDERS_2 = report.ShareMinorityShareholders2.HasValue ? (report.ShareMinorityShareholders2.Value).ToString() : null,
                SHORT_TERM_INVESTMENTS = report.ShortTermInvestments.HasValue ? (report.ShortTermInvestments.Value).ToString() : null,
                SHORT_TERM_LOANS = report.ShortTermLoans.HasValue ? (report.ShortTermLoans.Value).ToString() : null,
                TOTAL_CURRENT_ASSETS = report.TotalCurrentAssets.HasValue ? (report.TotalCurrentAssets.Value).ToString() : null,
                TOTAL_CURRENT_LIABILITIES = report.TotalShortTermLiabilities.HasValue ? (report.TotalShortTermLiabilities.Value).ToString() : null,
                TOTAL_LIABILITIES = report.TotalLiabilities.HasValue ? (report.TotalLiabilities.Value).ToString() : null,
                TOTAL_LIABILITIES_AND_EQUITY = report.TotalLiabilitiesAndEquity.HasValue ? (report.TotalLiabilitiesAndEquity.Value).ToString() : null,
                TOTAL_SHARE_CAPITAL = report.SharesholderEquity.HasValue ? (report.SharesholderEquity.Value).ToString() : null
            };

            var rowset = new ROWSET
            {
                ROW = row
            };
            // CloseOutput is false in _settings, so disposing the writer flushes the XML but
            // leaves the caller's stream open for further use.
            using (var writer = XmlWriter.Create(stream, _settings))
            {
                // A new XmlSerializer for ROWSET is built on every call.
                var xsr = new XmlSerializer(typeof(ROWSET));
                xsr.Serialize(writer, rowset);
            }
        }

        /// <summary>
        /// Returns matching value and element-name arrays of equal length. For example, INN
        /// "7700000000" with OGRN "1020000000000" gives two values named INN and OGRN, while an INN
        /// of null with an OGRN gives only the OGRN entry.
        /// </summary>
        private static (string[] codes, ItemsChoiceType[] namesCodes) GetCodes(string innString, string ogrnString)
        {
            if (innString != null && ogrnString != null)
            {
                // Both identifiers are present, so INN goes first and OGRN second.
                return (new string[] { innString, ogrnString }, new ItemsChoiceType[] { ItemsChoiceType.INN, ItemsChoiceType.OGRN });
            }
            else if (innString == null)
            {
                // This branch is taken whenever the INN is null, whatever the OGRN is.
                return (new string[] { ogrnString }, new ItemsChoiceType[] { ItemsChoiceType.OGRN });
            }
            else
            {
                // Only the INN is present; the name array holds one element with the enum's
                // default value.
                return (new string[] { innString }, new ItemsChoiceType[1]);
            }
        }

        /// <summary>
        /// Maps the unit to the factor placed in MONEY_UNIT, for example Million gives 1000 * 1000
        /// = 1,000,000. The largest factor, 1,000,000,000, still fits in an int. Any other enum
        /// value throws ArgumentException.
        /// </summary>
        private static int GetMultiplier(MoneyUnit moneyUnit)
        {
            switch (moneyUnit)
            {
                case MoneyUnit.Thousand: return 1000;
                case MoneyUnit.Million: return 1000 * 1000;
                case MoneyUnit.Billion: return 1000 * 1000 * 1000;
                default: throw new ArgumentException(nameof(moneyUnit));
            }
        }

        /// <summary>
        /// Shared by every WriteXml call on this instance: windows-1251 output with no XML
        /// declaration, indented, and with repeated namespace declarations dropped.
        /// </summary>
        readonly XmlWriterSettings _settings = new XmlWriterSettings
        {
            Encoding = Encoding.GetEncoding("windows-1251"),
            OmitXmlDeclaration = true,
            ConformanceLevel = ConformanceLevel.Auto,
            CloseOutput = false,
            Indent = true,
            NamespaceHandling = NamespaceHandling.OmitDuplicates
        };
    }
}
