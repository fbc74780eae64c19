/*
 * Pairs an Excel Range with column attributes; the generic form converts that range into a list of
 * T through Range.ToModel.
 */
using NetOffice.ExcelApi;

namespace Common
{
    public class MatchedTable
    {
        public Range Range { get; set; }
        public ExcelColumnAttribute[] ColumnAttributes { get; set; }
    }

    public class MatchedTable<T> where T : new()
    {
        public Range Range { get; set; }
        public ExcelColumnAttribute[] ColumnAttributes { get; set; }

        public System.Collections.Generic.IList<T> ToModel() =>
            Range.ToModel<T>(ColumnAttributes);
    }

}
