namespace BridaZo.FinancialReportsConverter.Enums
{
    /// <summary>
    /// Kind of RSBU workbook, as RsbuExcelParser.GetRsbuFileType tells it from the header of its
    /// first sheet.
    /// </summary>
    public enum FileType
    {
        Unknown,
        BalanceSheet1,
        BalanceSheet2,
        FinancialResults2Sheet1,
        FinancialResults2Sheet2
    }
}
