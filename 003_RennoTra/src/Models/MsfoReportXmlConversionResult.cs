namespace RennoTra.Models
{
    /// <summary>
    /// Результат конвертации Xml отчетности в excel
    /// </summary>
    public class MsfoReportXmlConversionResult: ReportXmlConversionResult
    {
        /// <summary>
        /// Квартал отчетности
        /// </summary>
        public int PeriodQuarter { get; set; }
        /// <summary>
        /// Год отчетности
        /// </summary>
        public int PeriodYear { get; set; }

    }
}
