/*
 * Serves company financial reports from three sources: the emitent API for standard, bank and
 * extended reports and their lists; the custom reports API for uploading, deleting, listing and
 * fetching user reports; and local Excel files converted to XML. The array methods carry the main
 * path: requested TypedIds go through the companies cache to numeric primary ids, one request is
 * made per distinct id (and per distinct date for reports), and rows are tied back to the
 * requested codes. The single-code methods wrap the array ones. Every lookup shares the one
 * companies cache, and the calls need no set order.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using BridaZo.FinancialReportsConverter;
using BridaZo.FinancialReportsConverter.Enums;
using DataHubAdapter;
using Efir.DataHub.Models.Models.Report;
using Efir.DataHub.Models.Requests.V2.Report;
using RennoTra.Caches;
using RennoTra.Models;

namespace RennoTra.Providers
{
    /// <summary>
    /// Отчетность компаний по МСФО и РСБУ: отчеты DataHub и пользовательские отчеты
    /// </summary>
    public class FinReportComProvider : IFinReportComProvider
    {
        private readonly IEmitentApi _emitentApi;
        private readonly ICustomReportsApi _customReportsApi;
        /// <summary>
        /// The cache turns requested codes into the long ids that every emitent query takes, and it
        /// later maps result rows back to the codes the caller asked for.
        /// </summary>
        private readonly ICompaniesCache _companiesCache;
        private readonly IEfirMapper _mapper;

        public FinReportComProvider(IEmitentApi emitentApi, ICustomReportsApi customReportsApi, ICompaniesCache companiesCache, IEfirMapper mapper)
        {
            _emitentApi = emitentApi;
            _customReportsApi = customReportsApi;
            _companiesCache = companiesCache;
            _mapper = mapper;
        }

        /// <summary>
        /// A one-element call to the array form, so a single code gets the same cache lookup and
        /// the same handling of codes that are not found.
        /// </summary>
        public Task<IEnumerable<MsfoReportFieldsEx>> GetMsfoReportAsync(TypedId companyCode, DateTime balanceDate) =>
            GetMsfoReportsAsync(new[] { companyCode }, new[] { balanceDate });

        public Task<IEnumerable<RsbuReportFieldsEx>> GetRsbuReportAsync(TypedId companyCode, DateTime balanceDate) =>
            GetRsbuReportsAsync(new[] { companyCode }, new[] { balanceDate });

        /// <summary>
        /// Each found company is paired with each distinct date, one request per pair; for example,
        /// two companies and three dates make six requests.
        /// </summary>
        public Task<IEnumerable<MsfoReportFieldsEx>> GetMsfoReportsAsync(TypedId[] companyCodes, DateTime[] balanceDate) =>
            GetReportsAsync(companyCodes, balanceDate, (id, date) => _emitentApi.GetMsfoReportAsync(new MsfoReportRequestEx { FininstId = id, BalanceDate = date }));

        public Task<IEnumerable<RsbuReportFieldsEx>> GetRsbuReportsAsync(TypedId[] companyCodes, DateTime[] balanceDate) =>
            GetReportsAsync(companyCodes, balanceDate, (id, date) => _emitentApi.GetRsbuReportAsync(new RsbuReportRequestEx { FininstId = id, BalanceDate = date }));

        public Task<IEnumerable<MsfoReportListFieldsEx>> GetMsfoReportListAsync(TypedId companyCode) =>
            GetMsfoReportsListAsync(new[] { companyCode });

        public Task<IEnumerable<RsbuReportListFieldsEx>> GetRsbuReportListAsync(TypedId companyCode) =>
            GetRsbuReportsListAsync(new[] { companyCode });

        /// <summary>
        /// List queries take only the id, so one request is made per distinct company.
        /// </summary>
        public Task<IEnumerable<MsfoReportListFieldsEx>> GetMsfoReportsListAsync(TypedId[] companyCodes) =>
            GetByCompaniesAsync(companyCodes, id => _emitentApi.GetMsfoReportListAsync(new MsfoReportListRequest { FininstId = id }));

        public Task<IEnumerable<RsbuReportListFieldsEx>> GetRsbuReportsListAsync(TypedId[] companyCodes) =>
            GetByCompaniesAsync(companyCodes, id => _emitentApi.GetRsbuReportListAsync(new RsbuReportListRequest { FininstId = id }));

        /// <summary>
        /// Upload and delete go straight to the custom reports API; ValueOrThrow turns the query
        /// result into the response the task returns.
        /// </summary>
        public Task<CustomReportUploadResponse> UploadCustomRsbuReportAsync(string xml, int? sectorId, string okved) =>
            _customReportsApi.UploadRsbuAsync(new CustomReportUploadRequest { Xml = xml, SectorId = sectorId, Okved = okved }).ValueOrThrow();

        public Task<CustomReportUploadResponse> UploadCustomMsfoReportAsync(string xml, int? sectorId, string okved) =>
            _customReportsApi.UploadMsfoAsync(new CustomReportUploadRequest { Xml = xml, SectorId = sectorId, Okved = okved }).ValueOrThrow();

        public Task<CustomReportDeleteResponse> DeleteCustomRsbuReportAsync(string reportId) =>
            _customReportsApi.DeleteRsbuAsync(reportId).ValueOrThrow();

        public Task<CustomReportDeleteResponse> DeleteCustomMsfoReportAsync(string reportId) =>
            _customReportsApi.DeleteMsfoAsync(reportId).ValueOrThrow();

        /// <summary>
        /// The directory holds the four pages of the accounts: two balance sheet pages and two
        /// income statement pages, each told by its header; of two files of one page the first in
        /// file name order is taken.
        /// </summary>
        public Task<ReportXmlConversionResult> ConvertCustomRsbuReportAsync(string directoryPath)
        {
            // GetFiles with a pattern searches only the top directory, and "*.xls*" matches both
            // .xls and .xlsx. Sorting by name before the page type is read decides which file wins
            // when two files share a type.
            var files = new DirectoryInfo(directoryPath).GetFiles("*.xls*")
                .OrderBy(f => f.Name)
                .Select(f => (File: f, Type: RsbuExcelParser.GetRsbuFileType(f)))
                .ToList();

            // Takes the index-th file of a type. Every call passes 0. A missing page throws
            // FileNotFoundException naming the directory and the page number counted from 1.
            FileInfo Page(FileType type, int index) =>
                files.Where(f => f.Type == type).Select(f => f.File).Skip(index).FirstOrDefault()
                ?? throw new FileNotFoundException($"В папке {directoryPath} не найдена страница отчета {type} ({index + 1})");

            // The pages go in a fixed order: balance sheet 1, balance sheet 2, then results sheets
            // 1 and 2.
            var report = RsbuExcelParser.ImportReport(
                Page(FileType.BalanceSheet1, 0),
                Page(FileType.BalanceSheet2, 0),
                Page(FileType.FinancialResults2Sheet1, 0),
                Page(FileType.FinancialResults2Sheet2, 0));

            using (var stream = new MemoryStream())
            {
                new RsbuXmlWriter().WriteXml(report, stream);
                // The method is not async, so the task is already complete when it is returned. A
                // missing page or a parse failure throws from the call itself instead of being
                // stored in the task.
                return Task.FromResult(new ReportXmlConversionResult
                {
                    Xml = Encoding.GetEncoding("windows-1251").GetString(stream.ToArray()),
                    Inn = report.INN,
                    Ogrn = report.OGRN
                });
            }
        }

        public Task<IEnumerable<MsfoReportXmlConversionResult>> ConvertCustomMsfoReportsAsync(string filePath)
        {
            // One writer is reused for every report found in the file.
            var writer = new MsfoXmlWriter();
            // ToList runs every conversion before returning, so each stream is disposed inside the
            // lambda and errors surface here rather than when the caller enumerates.
            IEnumerable<MsfoReportXmlConversionResult> results = MsfoExcelParser.ImportReports(new FileInfo(filePath))
                .Select(report =>
                {
                    using (var stream = new MemoryStream())
                    {
                        writer.WriteXml(report, stream);
                        // Inn and Ogrn use ?.ToString, so a missing value stays null instead of
                        // failing.
                        return new MsfoReportXmlConversionResult
                        {
                            Xml = Encoding.GetEncoding("windows-1251").GetString(stream.ToArray()),
                            Inn = report.Inn?.ToString(),
                            Ogrn = report.Ogrn?.ToString(),
                            PeriodQuarter = report.PeriodQuarter,
                            PeriodYear = report.PeriodYear
                        };
                    }
                })
                .ToList();
            return Task.FromResult(results);
        }

        /// <summary>
        /// The request carries the cache's primary id for the code when one is given. The result
        /// takes the code, or else the report id, as its requested code.
        /// </summary>
        public async Task<CustomMsfoReportFieldsEx> GetCustomMsfoReportAsync(string reportId, TypedId? code, DateTime? balanceDate) =>
            WithRequestedCode(await _customReportsApi.GetMsfoCustomReportAsync(CreateCustomReportRequest(reportId, code, balanceDate)).ValueOrThrow(), reportId, code);

        public async Task<CustomRsbuReportFieldsEx> GetCustomRsbuReportAsync(string reportId, TypedId? code, DateTime? balanceDate) =>
            WithRequestedCode(await _customReportsApi.GetRsbuCustomReportAsync(CreateCustomReportRequest(reportId, code, balanceDate)).ValueOrThrow(), reportId, code);

        /// <summary>
        /// The requested codes are company codes or report ids (GUID); reports are taken for the
        /// period dates within the bounds.
        /// </summary>
        public async Task<IEnumerable<CustomMsfoReportFieldsEx>> GetAllCustomMsfoReportsAsync(TypedId[] companyTypedIds, DateTime? dateFrom,
            DateTime? dateTo)
        {
            // The whole custom list is fetched and then filtered by period_date. A null bound
            // leaves that side open, and both bounds are inclusive. The third part of the split is
            // discarded.
            var (byCompany, byReportId, _) = (await GetCustomMsfoReportsListAsync())
                .Where(r => (dateFrom == null || r.period_date >= dateFrom) && (dateTo == null || r.period_date <= dateTo))
                .ToList()
                .FilterCustomReportsListInDB(companyTypedIds, _companiesCache);

            // Company reports are requested with a null code, so FininstId is null; their
            // requested codes are set afterwards through the cache. The report-id batch starts
            // only after this whole batch has finished.
            var reportsByCompany = await Task.WhenAll(byCompany.ToList().Select(r =>
                _customReportsApi.GetMsfoCustomReportAsync(CreateCustomReportRequest(r.report_id, null, r.period_date)).ValueOrThrow()));
            var reportsById = await Task.WhenAll(byReportId.ToList().Select(r =>
                GetCustomMsfoReportAsync(r.report_id, null, r.period_date)));

            // Company reports come first with their codes resolved from companyTypedIds, followed
            // by the report-id results, which already carry their id from WithRequestedCode.
            return reportsByCompany.NoNulls()
                .UpdateRequestedCodes(_companiesCache, companyTypedIds)
                .Concat(reportsById.NoNulls());
        }

        public Task<IEnumerable<CustomReportListFields>> GetCustomRsbuReportsListAsync() =>
            _customReportsApi.GetCustomRsbuReportListAsync(new CustomReportListRequest()).ValueOrThrow();

        public Task<IEnumerable<CustomReportListFields>> GetCustomMsfoReportsListAsync() =>
            _customReportsApi.GetCustomMsfoReportListAsync(new CustomReportListRequest()).ValueOrThrow();

        /// <summary>
        /// The full custom list is fetched every time and narrowed to the codes locally.
        /// </summary>
        public async Task<IEnumerable<RsbuCustomReportListFields>> GetCustomRsbuReportsListByCodesAsync(TypedId[] codes) =>
            CustomReportsListByCodes<RsbuCustomReportListFields>(await GetCustomRsbuReportsListAsync(), codes);

        public async Task<IEnumerable<MsfoCustomReportListFields>> GetCustomMsfoReportsListByCodesAsync(TypedId[] codes) =>
            CustomReportsListByCodes<MsfoCustomReportListFields>(await GetCustomMsfoReportsListAsync(), codes);

        public Task<IEnumerable<MsfoBankReportFieldsEx>> GetMsfoBankReportsAsync(TypedId[] companyCodes, DateTime[] balanceDate) =>
            GetReportsAsync(companyCodes, balanceDate, (id, date) => _emitentApi.MsfoBankReportAsync(new MsfoReportRequestEx { FininstId = id, BalanceDate = date }));

        public Task<IEnumerable<MsfoBankReportListFieldsEx>> GetMsfoBankReportsListAsync(TypedId[] companyCodes) =>
            GetByCompaniesAsync(companyCodes, id => _emitentApi.MsfoBankReportListAsync(new MsfoReportListRequest { FininstId = id }));

        public Task<IEnumerable<MsfoExtendedReportFieldsEx>> GetMsfoExtendedReportsAsync(TypedId[] companyTypedIds,
            DateTime[] balanceDates) =>
            GetReportsAsync(companyTypedIds, balanceDates, (id, date) => _emitentApi.MsfoExtendedReportAsync(new MsfoReportRequestEx { FininstId = id, BalanceDate = date }));

        public Task<IEnumerable<MsfoExtendedReportListFieldsEx>> GetMsfoExtendedReportsListAsync(TypedId[] companyTypedIds) =>
            GetByCompaniesAsync(companyTypedIds, id => _emitentApi.MsfoExtendedReportListAsync(id));

        /// <summary>
        /// The Extended, Bank and Custom lists are mapped to MsfoReportListFieldsEx. MapTo gives
        /// null rather than an empty sequence if the mapper is null. Any other report type falls
        /// back to the standard list.
        /// </summary>
        public async Task<IEnumerable<MsfoReportListFieldsEx>> GetReportsListAsync(TypedId[] companyTypedIds, MSFOReportType reportType)
        {
            switch (reportType)
            {
                case MSFOReportType.Extended:
                    return (await GetMsfoExtendedReportsListAsync(companyTypedIds)).MapTo<MsfoReportListFieldsEx>(_mapper);
                case MSFOReportType.Bank:
                    return (await GetMsfoBankReportsListAsync(companyTypedIds)).MapTo<MsfoReportListFieldsEx>(_mapper);
                case MSFOReportType.Custom:
                    return (await GetCustomMsfoReportsListByCodesAsync(companyTypedIds)).MapTo<MsfoReportListFieldsEx>(_mapper);
                default:
                    return await GetMsfoReportsListAsync(companyTypedIds);
            }
        }

        /// <summary>
        /// One request per company found in the cache; the rows are tied back to the requested
        /// codes, and codes not found get an error row.
        /// </summary>
        private async Task<IEnumerable<T>> GetByCompaniesAsync<T>(TypedId[] codes, Func<long, Task<IQueryResult<IEnumerable<T>>>> query)
            where T : class, IRequestedCode, new()
        {
            // Only the found items (Item1) are queried, but the whole find result is passed on so
            // that codes the cache did not find can still be reported.
            var findResult = _companiesCache.FindItems(codes);
            // Distinct makes two codes that name the same company produce a single request.
            var rows = await findResult.Item1.GetPrimaryIds().Distinct().FetchAsync(query).ValueOrThrow();
            return rows.UpdateRequestedCodes(_companiesCache, codes, findResult);
        }

        /// <summary>
        /// One request per company and balance date.
        /// </summary>
        private async Task<IEnumerable<T>> GetReportsAsync<T>(TypedId[] codes, DateTime[] balanceDates, Func<long, DateTime, Task<IQueryResult<IEnumerable<T>>>> query)
            where T : class, IRequestedCode, new()
        {
            var findResult = _companiesCache.FindItems(codes);
            // A null date array is treated as empty, which makes no requests at all. Repeated
            // dates collapse, so [d1, d1, d2] gives two dates per company.
            var dates = (balanceDates ?? new DateTime[0]).Distinct().ToList();
            var rows = await findResult.Item1.GetPrimaryIds().Distinct()
                .SelectMany(id => dates.Select(date => (Id: id, Date: date)))
                .FetchAsync(request => query(request.Id, request.Date))
                .ValueOrThrow();
            return rows.UpdateRequestedCodes(_companiesCache, codes, findResult);
        }

        /// <summary>
        /// Cast to long? makes FirstOrDefault yield null rather than 0 when the cache finds no id,
        /// so an unknown code sends no FininstId instead of id 0.
        /// </summary>
        private CustomReportRequest CreateCustomReportRequest(string reportId, TypedId? code, DateTime? balanceDate) => new CustomReportRequest
        {
            ReportId = reportId,
            FininstId = code.HasValue ? _companiesCache.GetPrimaryIds(new[] { code.Value }).Cast<long?>().FirstOrDefault() : null,
            BalanceDate = balanceDate
        };

        /// <summary>
        /// The code's Id takes precedence over the report id, and RequestedType stays null when no
        /// code was given. A null report passes through unchanged.
        /// </summary>
        private static T WithRequestedCode<T>(T report, string reportId, TypedId? code) where T : class, IRequestedCode
        {
            if (report != null)
            {
                report.RequestedCode = code?.Id ?? reportId;
                report.RequestedType = code?.Type;
            }
            return report;
        }

        /// <summary>
        /// Reports of the requested companies get their codes; reports requested by their id get
        /// the id as the requested code.
        /// </summary>
        private IEnumerable<T> CustomReportsListByCodes<T>(IEnumerable<CustomReportListFields> list, TypedId[] codes)
            where T : class, IRequestedCode, ICustomReportListFields, new()
        {
            // The list is materialised once before it is split by company and by report id.
            var (byCompany, byReportId, _) = list.ToList().FilterCustomReportsListInDB(codes, _companiesCache);
            var companies = byCompany.ToList();
            var reports = byReportId.ToList();
            // Company rows are mapped and given the requested codes through the cache. Report-id
            // rows are mapped and take their guid as the requested code, and they are appended
            // after the company rows.
            return companies.MapTo<T>(_mapper)
                .UpdateRequestedCodes(_companiesCache, codes)
                .Concat(reports.MapTo<T>(_mapper).ForEach(r => r.RequestedCode = r.guid));
        }
    }
}
