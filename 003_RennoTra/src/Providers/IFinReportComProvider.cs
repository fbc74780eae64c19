/*
 * Declares the async reads for company financial reports in Msfo and Rsbu forms, and the upload,
 * delete, conversion and lookup of custom reports. Each standard report type comes as a pair: a
 * report fetch keyed by company and balance date, and a report-list fetch keyed by company only.
 * Custom reports are addressed after upload by a string reportId. Bank and extended Msfo reports
 * exist only in batch form.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using RennoTra.Models;
using Efir.DataHub.Models.Models.Report;
using Common;
using Efir.DataHub.Models.Models.Emitent;
using BridaZo.Common;
using Newtonsoft.Json;

namespace RennoTra.Providers
{
    public interface IFinReportComProvider
    {
        /// <summary>
        /// The single-company form takes one TypedId and one date. The plural forms below take an
        /// array of companies and an array of balance dates instead.
        /// </summary>
        Task<IEnumerable<MsfoReportFieldsEx>> GetMsfoReportAsync(TypedId companyCode, DateTime balanceDate);
        Task<IEnumerable<RsbuReportFieldsEx>> GetRsbuReportAsync(TypedId companyCode, DateTime balanceDate);

        Task<IEnumerable<MsfoReportFieldsEx>> GetMsfoReportsAsync(TypedId[] companyCodes, DateTime[] balanceDate);
        Task<IEnumerable<RsbuReportFieldsEx>> GetRsbuReportsAsync(TypedId[] companyCodes, DateTime[] balanceDate);

        Task<IEnumerable<MsfoReportListFieldsEx>> GetMsfoReportListAsync(TypedId companyCode);
        Task<IEnumerable<RsbuReportListFieldsEx>> GetRsbuReportListAsync(TypedId companyCode);

        Task<IEnumerable<MsfoReportListFieldsEx>> GetMsfoReportsListAsync(TypedId[] companyCodes);
        Task<IEnumerable<RsbuReportListFieldsEx>> GetRsbuReportsListAsync(TypedId[] companyCodes);

        /// <summary>
        /// Takes the report as an XML string. sectorId is nullable and okved is a plain string; the
        /// Msfo variant has the same parameters.
        /// </summary>
        Task<CustomReportUploadResponse> UploadCustomRsbuReportAsync(string xml, int? sectorId, string okved);
        Task<CustomReportUploadResponse> UploadCustomMsfoReportAsync(string xml, int? sectorId, string okved);

        Task<CustomReportDeleteResponse> DeleteCustomRsbuReportAsync(string reportId);
        Task<CustomReportDeleteResponse> DeleteCustomMsfoReportAsync(string reportId);

        /// <summary>
        /// The Rsbu conversion reads a directory path and yields one result. The Msfo conversion
        /// reads a file path and yields a sequence of results.
        /// </summary>
        Task<ReportXmlConversionResult> ConvertCustomRsbuReportAsync(string directoryPath);

        Task<IEnumerable<MsfoReportXmlConversionResult>> ConvertCustomMsfoReportsAsync(string filePath);

        /// <summary>
        /// code and balanceDate are both nullable, so a custom report can be requested by its
        /// reportId alone.
        /// </summary>
        Task<CustomMsfoReportFieldsEx> GetCustomMsfoReportAsync(string reportId, TypedId? code, DateTime? balanceDate);

        /// <summary>
        /// Both ends of the date range are nullable, so either bound can be left open.
        /// </summary>
        Task<IEnumerable<CustomMsfoReportFieldsEx>> GetAllCustomMsfoReportsAsync(TypedId[] companyTypedIds, DateTime? dateFrom,
            DateTime? dateTo);

        Task<CustomRsbuReportFieldsEx> GetCustomRsbuReportAsync(string reportId, TypedId? code, DateTime? balanceDate);

        Task<IEnumerable<CustomReportListFields>> GetCustomRsbuReportsListAsync();
        Task<IEnumerable<RsbuCustomReportListFields>> GetCustomRsbuReportsListByCodesAsync(TypedId[] codes);
        Task<IEnumerable<CustomReportListFields>> GetCustomMsfoReportsListAsync();
        Task<IEnumerable<MsfoCustomReportListFields>> GetCustomMsfoReportsListByCodesAsync(TypedId[] codes);

        Task<IEnumerable<MsfoBankReportFieldsEx>> GetMsfoBankReportsAsync(TypedId[] companyCodes, DateTime[] balanceDate);

        Task<IEnumerable<MsfoBankReportListFieldsEx>> GetMsfoBankReportsListAsync(TypedId[] companyCodes);

        Task<IEnumerable<MsfoExtendedReportFieldsEx>> GetMsfoExtendedReportsAsync(TypedId[] companyTypedIds,
            DateTime[] balanceDates);

        Task<IEnumerable<MsfoExtendedReportListFieldsEx>> GetMsfoExtendedReportsListAsync(TypedId[] companyTypedIds);

        /// <summary>
        /// The report kind is chosen by the MSFOReportType argument, yet the element type is always
        /// MsfoReportListFieldsEx.
        /// </summary>
        Task<IEnumerable<MsfoReportListFieldsEx>> GetReportsListAsync(TypedId[] companyTypedIds, MSFOReportType reportType);
    }
}
