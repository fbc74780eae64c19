/*
 * Returns one field of a company's MSFO report as an Excel cell value. The call first parses the
 * arguments, then resolves the company code through the companies cache and fetches the list of
 * that company's reports. It picks the latest report period on or before the report date and
 * fetches that report. The requested field is then read by name through a property map of
 * MsfoReportFieldsEx that is built once and shared by every call.
 */
using Common;
using DataHubAdapter;
using Efir.DataHub.Models.Models.Emitent;
using RennoTra.Models;
using RennoTra.Providers;
using ExcelDna.Integration;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace RennoTra.EfirFunctions.Emitent
{
    internal class EfirMsfoReportValueFunction : BaseFunction
    {
        private readonly IFinReportComProvider _finReportComProvider;
        private readonly ICompaniesCache _companiesCache;
        /// <summary>
        /// Built once for the type and shared by all calls, so each request only does a dictionary
        /// lookup by the field name in finRes.
        /// </summary>
        private static readonly Dictionary<string, PropertyInfo> _properties = typeof(MsfoReportFieldsEx).GetPropertiesDict();

        public EfirMsfoReportValueFunction(FunctionRequirements requirements, IFinReportComProvider finReportComProvider, ICompaniesCache companiesCache) : base(requirements) 
        {
            _finReportComProvider = finReportComProvider;
            _companiesCache = companiesCache;
        }

        [ExcelFunction(Description = "Значение показателя по МСФО", Category = "EFIR Functions", IsVolatile = false)]
        public object EfirMsfoReportValue(
            [RennoTraArgument(Name = "Company Code", Description = "Идентификатор компании", Type = typeof(TypedId))] object companyCode,
            [RennoTraArgument(Name = "Financial result", Description = "Показатель по МСФО"), AcceptableModel(typeof(MsfoReportFields))] object finResult,
            [RennoTraArgument(Name = "Report Date", Description = "Дата отчетности", Type = typeof(DateTime?), Default = null)] object reportDate)
        {
            var preparedCall = PrepareParsedCall(MethodBase.GetCurrentMethod(), companyCode, finResult, reportDate);
            // Argument parsing errors are reported at once, before any cache lookup or provider
            // request is started.
            if (preparedCall.HasError)
            {
                return ErrorReport(preparedCall);
            }
            return ReturnCallAsync(preparedCall, async (TypedId compCode, string finRes, DateTime? repDate) =>
            {
                if (!_companiesCache.TryFindItem(compCode, out var foundCompany))
                {
                    // The message uses foundCompany's FindResult, so the cache still returns a
                    // result object even when the lookup fails.
                    preparedCall.SetError($"Компания с кодом {compCode} не найдена ({foundCompany.FindResult.GetEnumDescription()})");
                    return ExcelError.ExcelErrorValue;
                }
                // If no report date is given, today's date is used, so the latest report to date
                // is chosen.
                repDate ??= DateTime.Today.ToUnspecified();
                var listReports = await _finReportComProvider.GetMsfoReportListAsync(foundCompany.Code);
                // Picks the closest period not after repDate: with periods ending in March, June
                // and December and a September report date, June is chosen.
                var listReport = listReports.Where(v => v.period_date <= repDate)
                    .OrderByDescending(v => v.period_date)
                    .FirstOrDefault();
                if (listReport is null)
                {
                    preparedCall.SetError($"У компании {foundCompany.Item.GetPrimaryName()} нет отчетов ранее {repDate})");
                    return ExcelError.ExcelErrorValue;
                }
                var info = await _finReportComProvider.GetMsfoReportAsync(compCode, listReport.period_date);
                // An empty report or a field that yields no value becomes an empty string rather
                // than an Excel error.
                return info.FirstOrDefault()
                    ?.GetPropertyValue(finRes, _properties) ?? "";
            });
        }
    }
}
