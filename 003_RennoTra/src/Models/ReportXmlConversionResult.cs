namespace RennoTra.Models
{
    /// <summary>
    /// Результат конвертации Xml отчетности в excel
    /// </summary>
    public class ReportXmlConversionResult
    {
        /// <summary>
        /// Табличные данные, полученные при конвертации отчета
        /// </summary>
        public string Xml { get; set; }

        /// <summary>
        /// ИНН
        /// </summary>
        public string Inn { get; set; }
        /// <summary>
        /// ОГРН
        /// </summary>
        public string Ogrn { get; set; }
    }
}
