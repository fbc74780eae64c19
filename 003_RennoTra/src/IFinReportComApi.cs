using RennoTra.Common;
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace RennoTra
{
    /// <summary>
    /// COM contract for financial statements; the code argument accepts FininstId, INN or OGRN.
    /// </summary>
    [ComVisible(true)]
    [Guid("BB1EB23A-FA1C-4EAF-B010-C6C0FE8BD375")]
    public interface IFinReportComApi
    {
        /// <summary>
        /// Shared telemetry object used by templates.
        /// </summary>
        ITemplatesTelemetry TemplatesTelemetry { get; }

        /// <summary>
        /// Возвращает доступные отчеты по РСБУ
        /// </summary>
        /// <param name="code">Эмитент</param>
        [Description("Получить доступные отчеты по РСБУ по коду эмитента (FininstId, ИНН, ОГРН)")]
        ITableResult GetRsbuReports(object code);

        /// <summary>
        /// Возвращает доступные отчеты по МСФО
        /// </summary>
        /// <param name="code">Эмитент</param>
        [Description("Получить доступные отчеты по МСФО по коду эмитента (FininstId, ИНН, ОГРН)")]
        ITableResult GetMsfoReports(object code);

        /// <summary>
        /// Возвращает отчет по РСБУ
        /// </summary>
        /// <param name="code">Эмитент</param>
        [Description("Получить отчет по РСБУ")]
        ITableResult GetRsbuReport(object code, DateTime balanceDate);

        /// <summary>
        /// Возвращает отчет по МСФО
        /// </summary>
        /// <param name="code">Эмитент</param>
        [Description("Получить отчет по МСФО")]
        ITableResult GetMsfoReport(object code, DateTime balanceDate);

        /// <summary>
        /// Грузит отчет по РСБУ
        /// </summary>
        [Description("Загрузить пользовательскую отчетность РСБУ в формате XML")]
        ITableResult UploadCustomRsbuReport(string xml, object sectorId = null, string okved = null);

        /// <summary>
        /// Грузит отчет по МСФО
        /// </summary>
        [Description("Загрузить пользовательскую отчетность МСФО в формате XML")]
        ITableResult UploadCustomMsfoReport(string xml, object sectorId = null, string okved = null);

        /// <summary>
        /// Удаляет отчет по РСБУ
        /// </summary>
        [Description("Удалить пользовательскую отчетность РСБУ")]
        ITableResult DeleteCustomRsbuReport(string reportId);

        /// <summary>
        /// Удаляет отчет по МСФО
        /// </summary>
        [Description("Удалить пользовательскую отчетность МСФО")]
        ITableResult DeleteCustomMsfoReport(string reportId);

        /// <summary>
        /// Получает загруженный отчет МСФО
        /// </summary>
        [Description("Получает загруженную пользовательскую отчетность МСФО по идентификатору или по компании на заданую дату")]
        ITableResult GetCustomMsfoReportByCode(string reportId = null, object code = null, object balanceDate = null);

        /// <summary>
        /// Получает загруженный отчет РСБУ
        /// </summary>
        [Description("Получает загруженную пользовательскую отчетность РСБУ по идентификатору или по компании на заданую дату")]
        ITableResult GetCustomRsbuReportByCode(string reportId = null, object code = null, object balanceDate = null);

        /// <summary>
        /// Получает список загруженных отчетов МСФО
        /// </summary>
        [Description("Получает все загруженные пользовательские отчетности МСФО")]
        ITableResult GetCustomMsfoReportsList();

        /// <summary>
        /// Получает список загруженных отчетов РСБУ
        /// </summary>
        [Description("Получает все загруженные пользовательские отчетности МСФО")]
        ITableResult GetCustomRsbuReportsList();

        /// <summary>
        /// Конвертирует отчетность по РСБУ из Excel в xml
        /// </summary>
        /// <param name="directoryPath">Путь к папке, в которой лежат файлы отчетностей Excel</param>
        [Description("Сконвертировать пользовательскую отчетность РСБУ из Excel в XML")]
        ITableResult ConvertCustomRsbuReport(string directoryPath);

        /// <summary>
        /// Конвертирует отчетность по МСФО из Excel в xml
        /// </summary>
        /// <param name="filePath">Путь к фалу отчетности Excel</param>
        [Description("Сконвертировать пользовательскую отчетность МСФО из Excel в XML")]
        ITableResult ConvertCustomMsfoReport(string filePath);

        /// <summary>
        /// Получает список доступных банковских отчетов по МСФО
        /// </summary>
        [Description("Список доступных банковских отчетов по МСФО")]
        ITableResult GetMsfoBankReports(object companyCodes);

        /// <summary>
        /// Получает банковский отчет МСФО
        /// </summary>
        [Description("Банковский отчет по МСФО")]
        ITableResult GetMsfoBankReport(object companyCodes, object balanceDates);

        /// <summary>
        /// The extended reports are selected by both company and balance date.
        /// </summary>
        [Description("Получить расширенные отчеты по МСФО")]
        ITableResult GetMsfoExtendedReports(object companyTypedIds, object balanceDates);

        [Description("Получить список доступных расширенных отчетов по МСФО")]
        ITableResult GetMsfoExtendedReportsList(object companyTypedIds);
    }
}
