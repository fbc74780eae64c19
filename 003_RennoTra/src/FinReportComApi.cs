/*
 * Exposes company financial reporting to COM. It lists and fetches Rsbu and Msfo reports, handles
 * user-supplied reports (upload, read, list, delete and convert), and returns bank and extended
 * Msfo reports. Each method is a one-line call through MakeComCallAsync to a provider resolved
 * from Container, with GetTableResult shaping the reply. The Rsbu and Msfo members differ only in
 * the provider method they pass.
 */
using System;
using System.ComponentModel;
using System.Reflection;
using System.Runtime.InteropServices;
using RennoTra.Common;
using RennoTra.Helpers;
using RennoTra.Providers;

namespace RennoTra
{
    [Guid("6128079E-1C80-4960-A956-F16BEA96541A"), ComVisible(true), ClassInterface(ClassInterfaceType.None)]
    [Description("Предоставляет доступ к методам отчетности компаний")]
    public class FinReportComApi: BaseComApi, IFinReportComApi
    {
        /// <summary>
        /// Resolved once per instance and shared by all methods.
        /// </summary>
        private readonly IFinReportComProvider _finReportComProvider = Container.Resolve<IFinReportComProvider>();

        /// <summary>
        /// code is a raw COM value that may be any of the identifier kinds in the description; it
        /// is forwarded unconverted.
        /// </summary>
        [Description("Получить доступные отчеты по РСБУ по коду эмитента (FininstId, ИНН, ОГРН)")]
        public ITableResult GetRsbuReports(object code)
            => MethodBase.GetCurrentMethod().MakeComCallAsync(this, _finReportComProvider.GetRsbuReportListAsync, code).GetTableResult();

        [Description("Получить доступные отчеты по МСФО по коду эмитента (FininstId, ИНН, ОГРН)")]
        public ITableResult GetMsfoReports(object code)
            => MethodBase.GetCurrentMethod().MakeComCallAsync(this, _finReportComProvider.GetMsfoReportListAsync, code).GetTableResult();

        /// <summary>
        /// Fetches one report for the given balance date, which arrives already typed as DateTime,
        /// unlike the object-typed dates elsewhere in this class.
        /// </summary>
        [Description("Получить отчет по РСБУ")]
        public ITableResult GetRsbuReport(object code, DateTime balanceDate)
            => MethodBase.GetCurrentMethod().MakeComCallAsync(this, _finReportComProvider.GetRsbuReportAsync, code, balanceDate).GetTableResult();

        [Description("Получить отчет по МСФО")]
        public ITableResult GetMsfoReport(object code, DateTime balanceDate)
            => MethodBase.GetCurrentMethod().MakeComCallAsync(this, _finReportComProvider.GetMsfoReportAsync, code, balanceDate).GetTableResult();

        /// <summary>
        /// The report is sent as an XML string; sectorId and okved are optional and reach the
        /// provider as null when omitted.
        /// </summary>
        [Description("Загрузить пользовательскую отчетность РСБУ в формате XML")]
        public ITableResult UploadCustomRsbuReport(string xml, object sectorId = null, string okved = null)
            => MethodBase.GetCurrentMethod().MakeComCallAsync(this, _finReportComProvider.UploadCustomRsbuReportAsync, xml, sectorId, okved).GetTableResult();

        [Description("Загрузить пользовательскую отчетность МСФО в формате XML")]
        public ITableResult UploadCustomMsfoReport(string xml, object sectorId = null, string okved = null)
            => MethodBase.GetCurrentMethod().MakeComCallAsync(this, _finReportComProvider.UploadCustomMsfoReportAsync, xml, sectorId, okved).GetTableResult();

        /// <summary>
        /// Removes a report by its id only.
        /// </summary>
        [Description("Удалить пользовательскую отчетность РСБУ")]
        public ITableResult DeleteCustomRsbuReport(string reportId)
            => MethodBase.GetCurrentMethod().MakeComCallAsync(this, _finReportComProvider.DeleteCustomRsbuReportAsync, reportId).GetTableResult();

        [Description("Удалить пользовательскую отчетность МСФО")]
        public ITableResult DeleteCustomMsfoReport(string reportId)
            => MethodBase.GetCurrentMethod().MakeComCallAsync(this, _finReportComProvider.DeleteCustomMsfoReportAsync, reportId).GetTableResult();

        /// <summary>
        /// Every argument is optional; the report is selected either by reportId or by code with
        /// balanceDate, all forwarded as received.
        /// </summary>
        [Description("Получает загруженную пользовательскую отчетность МСФО по идентификатору или по компании на заданую дату")]
        public ITableResult GetCustomMsfoReportByCode(string reportId = null, object code = null, object balanceDate = null)
            => MethodBase.GetCurrentMethod().MakeComCallAsync(this, _finReportComProvider.GetCustomMsfoReportAsync, reportId, code, balanceDate).GetTableResult();

        [Description("Получает загруженную пользовательскую отчетность РСБУ по идентификатору или по компании на заданую дату")]
        public ITableResult GetCustomRsbuReportByCode(string reportId = null, object code = null, object balanceDate = null)
            => MethodBase.GetCurrentMethod().MakeComCallAsync(this, _finReportComProvider.GetCustomRsbuReportAsync, reportId, code, balanceDate).GetTableResult();

        /// <summary>
        /// Takes no arguments and returns every uploaded Msfo report.
        /// </summary>
        [Description("Получает все загруженные пользовательские отчетности МСФО")]
        public ITableResult GetCustomMsfoReportsList()
            => MethodBase.GetCurrentMethod().MakeComCallAsync(this, _finReportComProvider.GetCustomMsfoReportsListAsync).GetTableResult();

        [Description("Получает все загруженные пользовательские отчетности РСБУ")]
        public ITableResult GetCustomRsbuReportsList()
            => MethodBase.GetCurrentMethod().MakeComCallAsync(this, _finReportComProvider.GetCustomRsbuReportsListAsync).GetTableResult();

        /// <summary>
        /// The Rsbu converter takes a directory path, while the Msfo converter below takes a single
        /// file path.
        /// </summary>
        [Description("Сконвертировать пользовательскую отчетность РСБУ из Excel в XML")]
        public ITableResult ConvertCustomRsbuReport(string directoryPath)
            => MethodBase.GetCurrentMethod().MakeComCallAsync(this, _finReportComProvider.ConvertCustomRsbuReportAsync, directoryPath).GetTableResult();

        /// <summary>
        /// Calls ConvertCustomMsfoReportsAsync with that one file path.
        /// </summary>
        [Description("Сконвертировать пользовательскую отчетность МСФО из Excel в XML")]
        public ITableResult ConvertCustomMsfoReport(string filePath)
            => MethodBase.GetCurrentMethod().MakeComCallAsync(this, _finReportComProvider.ConvertCustomMsfoReportsAsync, filePath).GetTableResult();

        /// <summary>
        /// The company codes go through as a raw COM value for MakeComCallAsync to convert.
        /// </summary>
        [Description("Список доступных банковских отчетов по МСФО")]
        public ITableResult GetMsfoBankReports(object companyCodes)
            => MethodBase.GetCurrentMethod().MakeComCallAsync(this, _finReportComProvider.GetMsfoBankReportsListAsync, companyCodes).GetTableResult();

        /// <summary>
        /// Company codes and balance dates are both raw COM values, passed in that order.
        /// </summary>
        [Description("Банковский отчет по МСФО")]
        public ITableResult GetMsfoBankReport(object companyCodes, object balanceDates)
            => MethodBase.GetCurrentMethod().MakeComCallAsync(this, _finReportComProvider.GetMsfoBankReportsAsync, companyCodes, balanceDates).GetTableResult();

        /// <summary>
        /// Extended reports take typed ids and balance dates; the list method below takes only the
        /// ids.
        /// </summary>
        [Description("Получить расширенные отчеты по МСФО")]
        public ITableResult GetMsfoExtendedReports(object companyTypedIds, object balanceDates)
            => MethodBase.GetCurrentMethod().MakeComCallAsync(this, _finReportComProvider.GetMsfoExtendedReportsAsync, companyTypedIds, balanceDates).GetTableResult();

        [Description("Получить список доступных расширенных отчетов по МСФО")]
        public ITableResult GetMsfoExtendedReportsList(object companyTypedIds)
            => MethodBase.GetCurrentMethod().MakeComCallAsync(this, _finReportComProvider.GetMsfoExtendedReportsListAsync, companyTypedIds).GetTableResult();
    }
}
