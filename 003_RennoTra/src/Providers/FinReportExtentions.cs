/*
 * Two deferred filters over report sequences. The first splits report listings into reports
 * requested directly by report id and reports matched through company primary ids. The second
 * drops repeated not-found entries. Their lambdas fill hash sets, so those sets change only while
 * the returned sequences are enumerated.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DataHubAdapter;
using Efir.DataHub.Models.Models.Report;
using RennoTra.Caches;
using RennoTra.Models;

namespace RennoTra.Providers
{
    public static class FinReportExtentions
    {
        public static (IEnumerable<CustomReportListFields> cachedReports, IEnumerable<CustomReportListFields> requestedReports, HashSet<string> requestedCodesHashSet) FilterCustomReportsListInDB(
            this IEnumerable<CustomReportListFields> reportsList, TypedId[] codes, ICompaniesCache companiesCache)
        {
            // The primary ids are cast to long? so that Contains can compare them with each
            // report's nullable fininstId.
            var primaryIdsHashSet = companiesCache.GetPrimaryIds(codes).Cast<long?>().ToHashSet();
            var codesHashSet = codes.Select(r => r.Id).ToHashSet();
            var codesRequestedByGuidHashSet = new HashSet<string>();
            // A report with a null or zero fininstId is dropped even when its report_id matches. A
            // report_id match is kept and recorded. Any other report is kept only if its fininstId
            // is a primary id.
            var predicate = reportsList.Where(r =>
            {
                if (r.fininstId == null || r.fininstId == 0)
                {
                    return false;
                }

                // Если запрошенный код равен одному из report_id, то запрашиваем по нему
                if (codesHashSet.Contains(r.report_id))
                {
                    codesRequestedByGuidHashSet.Add(r.report_id);
                    return true;
                }

                return primaryIdsHashSet.Contains(r.fininstId);
            });

            // The shared predicate runs on each element before this check, so report_id matches go
            // to requestedReports. The returned set stays empty until either sequence is
            // enumerated.
            var customReportsListInDB = predicate
                .Where(r => !codesRequestedByGuidHashSet.Contains(r.report_id));
            var requestedReports = predicate
                .Where(r => codesRequestedByGuidHashSet.Contains(r.report_id));

            return (customReportsListInDB, requestedReports, codesRequestedByGuidHashSet);
        }

        /// <summary>
        /// Фильтруем дубликаты ненайденных по RequestedCode и RequestedType
        /// Разрешаем добавлять в ответы повторяющиеся найденные отчеты
        /// </summary>
        public static IEnumerable<T> FilterDuplicatesNotFoundReports<T>(this IEnumerable<T> reports)
            where T : IRequestedCode
        {
            // Only keys of reports with an error are recorded, so found reports may repeat. For
            // example, (A,error),(A,error),(A,found) yields only the first, because a recorded key
            // drops all later matches.
            var notFoundHashSet = new HashSet<TypedId>(new TypedIdComparer());

            return reports.Where(r =>
            {
                var key = new TypedId(r.RequestedCode, r.RequestedType);
                if (notFoundHashSet.Contains(key))
                {
                    return false;
                }

                if (r.RequestedCodeError.HasAny())
                {
                    notFoundHashSet.Add(key);
                }

                return true;
            });
        }
    }
}
