/*
 * Serves instrument history in two shapes: a table built from a HistoryExcelRequest, or typed
 * HistoryFullFieldsEx rows from GetHistoryAsync. TryCreateRequest builds the request from a
 * CallInfo; a caller checks its bool before calling GetData. Board validation is async, while
 * instrument validation runs synchronously and returns what it matched through out parameters.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using RennoTra.Models;
using Efir.DataHub.Models.Models.Forecast;
using Newtonsoft.Json;
using Common.TableExtensions;
using Common;
using RennoTra.LocalStorage;

namespace RennoTra.Providers
{
    public interface IHistoryProvider
    {
        Task<ITableDefinition> GetData(HistoryExcelRequest request);
        bool TryCreateRequest(CallInfo call, out HistoryExcelRequest request);

        /// <summary>
        /// Only the instrument, date range, step and fields are required. The defaults are
        /// rowsCount null, official false, sortField "TIME", descending order and tradeSite null.
        /// </summary>
        Task<IEnumerable<HistoryFullFieldsEx>> GetHistoryAsync(
            TypedId instrumentId,

            DateTime dateFrom,
            DateTime dateTo,

            HistoryStep step,
            IEnumerable<string> fields,

            int? rowsCount = null,
            bool official = false,

            string sortField = "TIME",

            SortDirection sortDirection = SortDirection.Desc,
            string tradeSite = null);

        Task<bool> ValidateBoardAsync(string exchangeOrBoardId);
        /// <summary>
        /// The bool result comes with three out values: a nullable issId, an isin and the matched
        /// TypedId in foundCode.
        /// </summary>
        bool ValidateInstrument(TypedId id, out long? issId, out string isin, out TypedId foundCode);
    }
}
