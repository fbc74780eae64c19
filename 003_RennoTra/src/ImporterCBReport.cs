/*
 * Turns a worksheet table that matches the ImportCBReportRow layout into a table result with one
 * row per ISIN. Import checks the sheet, finds the matching table, converts it to rows, and then
 * CalculateCP sums ClearPosition for each ISIN. Each checked failure comes back as a TableResult
 * that carries an ImportError message instead of an exception.
 */
using Common;
using RennoTra.Common;
using RennoTra.Helpers;
using System.Collections.Generic;
using System.Linq;
using NetOffice.ExcelApi;

namespace RennoTra
{
    public static class ImporterCBReport
    {
        private class ImportError : IErrorMessage
        {
            #region Implementation of IErrorMessage
            public string ErrorMsg { get; set; }

            public static ImportError NewError(string message) =>
                new ImportError { ErrorMsg = message };
            #endregion
        }

        private static ITableResult TableError(string error) =>
            new TableResult(ImportError.NewError(error));

        public static ITableResult Import(object sheet)
        {
            if (sheet == null)
                return TableError("Не указан лист с данными для импорта");

            var data = new NetOffice.ExcelApi.Worksheet(null, sheet).FindTableMatching<ImportCBReportRow>();
            if (data == null)
                return TableError("Не найдена таблица для импорта, соответствующая образцу");

            var rows = CalculateCP(data.ToModel());

            if (!rows.HasAny())
                return TableError("Нет данных для импорта");

            return Helpers.TableResultExtensions.GetTableResult(rows, new ImportError(), new[] { "Isin", "ClearPosition" });
        }

        /// <summary>
        /// Builds one row per distinct Isin with the summed ClearPosition. For example, rows (A,
        /// 10), (B, 5), (A, -3) give (A, 7) and (B, 5). The result is lazy and rescans data for
        /// each Isin, so the work is redone every time it is enumerated.
        /// </summary>
        public static IEnumerable<ImportCBReportRow> CalculateCP(this IList<ImportCBReportRow> data) =>
            data.Select(v => v.Isin).Distinct().Select(isin => new ImportCBReportRow()
            {
                Isin = isin,
                ClearPosition = data.Where(v => v.Isin == isin).Sum(v => v.ClearPosition)
            });
    }
}
