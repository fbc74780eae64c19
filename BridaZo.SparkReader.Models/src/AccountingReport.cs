/*
 * Plain data classes for one company's accounting report for a period and year, identified by Inn.
 * The report has a balance form and a profit-and-loss form. Each form holds tables, each table
 * holds sections of value rows under a header row, and both sections and tables carry their own
 * total row.
 */
namespace BridaZo.SparkReader.Models
{
    using System.Collections.Generic;

    public class AccountingReport
    {
        public string Period { get; set; }
        public int Year { get; set; }
        public string Inn { get; set; }
        public AccountReportForm Balances { get; set; }
        public AccountReportForm ProfitLoss { get; set; }
    }

    public class AccountReportForm
    {
        public decimal Power { get; set; }
        public List<AccountReportTable> Tables { get; set; }
    }

    public class AccountReportTable
    {
        public string Name { get; set; }
        /// <summary>
        /// String header cells label the same Column3 to Column6 slots that ValueRow holds as
        /// numbers.
        /// </summary>
        public HeaderRow Headers { get; set; }
        public List<AccountReportSection> Sections { get; set; }
        /// <summary>
        /// Table-level total, kept apart from the Total of each section.
        /// </summary>
        public ValueRow Total { get; set; }
    }

    public class AccountReportSection
    {
        public HeaderRow Headers { get; set; }
        public List<ValueRow> Rows { get; set; }
        public ValueRow Total { get; set; }
    }

    public class HeaderRow
    {
        public string Title { get; set; }
        public string Code { get; set; }
        public string Column3 { get; set; }
        public string Column4 { get; set; }
        public string Column5 { get; set; }
        public string Column6 { get; set; }
    }

    public class ValueRow
    {
        public string Title { get; set; }
        public string Code { get; set; }
        /// <summary>
        /// Nullable, so an empty cell stays distinct from a real zero.
        /// </summary>
        public decimal? Column3 { get; set; }
        public decimal? Column4 { get; set; }
        public decimal? Column5 { get; set; }
        public decimal? Column6 { get; set; }
    }
}
