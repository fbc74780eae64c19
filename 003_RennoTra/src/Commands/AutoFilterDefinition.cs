/*
 * Holds one Excel AutoFilter's settings: target column, two criteria sets and their combining
 * operator.
 */
using NetOffice.ExcelApi.Enums;

namespace RennoTra.Commands
{
    class AutoFilterDefinition
    {
        public string ColumnName { get; set; }
        public string[] Criteria1 { get; set; }
        public string[] Criteria2 { get; set; }
        public XlAutoFilterOperator Operator { get; set; }
        internal bool On { get; set; }
    }
}
