/*
 * Serves trade history from the archive API on two paths. Excel calls go through TryCreateRequest,
 * which checks the instrument, fields, trade site and sort format, and then through GetData, which
 * applies the free-form params string and returns a table. Typed callers use GetHistoryAsync,
 * which checks fields, sort field, board and instrument before querying. In the Excel path
 * failures are recorded on the request and give null. GetHistoryAsync throws ArgumentException for
 * bad arguments and returns a single placeholder row for unknown instruments or empty results.
 */
using Common;
using Common.TableExtensions;
using DataHubAdapter;
using Efir.DataHub.Models;
using Efir.DataHub.Models.Requests.V2.Archive;
using Efir.DataHub.Models.Models.Archive;
using Efir.DataHub.Models.Models.Info;
using RennoTra.Caches;
using RennoTra.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Efir.DataHub.Models.Models;

namespace RennoTra.Providers
{
    public class HistoryExcelRequest : ExcelInvokeParams
    {
        public long Id { get; set; }
        public string Parameters { get; set; }
        public string[] Fields { get; set; }
        public string Sort { get; set; }
        public bool ShowHeader { get; set; }
        public string Isin { get; set; }
        public string TradeSite { get; set; }
        public DateTime DateFrom { get; set; }
        public DateTime DateTo { get; set; }
        public string Step { get; set; }
        public bool Official { get; set; }
        /// <summary>
        /// Set only from the ROWNUM entry of Parameters in ParseParams.
        /// </summary>
        internal int? RowNum { get; set; }

        public bool AutoClean { get; set; }
    }

    public class HistoryProvider : IHistoryProvider
    {
        private readonly IArchiveApi _archiveApi;
        private readonly IInfoApi _infoApi;
        private readonly IElrolorFieldsProvider _efirFieldsProvider;
        private readonly IMoexProvider _moexProvider;
        private readonly IFinToolCache _finToolCache;
        private readonly ITradingInstrumentsCache _tradingInstrumentsCache;

        public HistoryProvider(IArchiveApi archiveApi,
            IInfoApi infoApi,
            IElrolorFieldsProvider efirFieldsProvider,
            IMoexProvider moexProvider,
            IFinToolCache finToolCache,
            ITradingInstrumentsCache tradingInstrumentsCache)
        {
            _archiveApi = archiveApi;
            _infoApi = infoApi;
            _efirFieldsProvider = efirFieldsProvider;
            _moexProvider = moexProvider;
            _finToolCache = finToolCache;
            _tradingInstrumentsCache = tradingInstrumentsCache;
        }

        public async Task<ITableDefinition> GetData(HistoryExcelRequest request)
        {
            try
            {
                // ParseParams may replace DateFrom, DateTo and Step; any exception it throws
                // becomes a generic error on the request and a null table.
                ParseParams(request);
            }
            catch (Exception ex)
            {
                request.SetGenericError(ex.FullMessage());
                return null;
            }            

            // Empty field codes are dropped and "time" is always queried, because rows are
            // filtered on time below; the displayed columns still come from request.Fields.
            var queryFields = new HashSet<string>(request.Fields);
            queryFields.Remove(string.Empty);
            queryFields.Add("time");

            // TryCreateRequest leaves Sort as "CODE ASC" or "CODE DESC"; splitting on spaces and
            // joining with '=' turns "close DESC" into "close=DESC" for the API.
            var sort = request.Sort?.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);

            var result = await _archiveApi.HistoryAsync(new HistoryRequestEx
            {
                issId = request.Id,
                isin = request.Isin,
                dateFrom = request.DateFrom,
                dateTo = request.DateTo,
                step = request.Step,
                rowNum = request.RowNum,
                fields = queryFields.ToArray(),
                sort = sort == null ? null : string.Join("=", sort),
                official = request.Official,
                tradeSite = request.TradeSite
            });

            if (result.Fail)
            {
                request.SetGenericError(result.Exception.FullMessage());
                return null;
            }

            // Rows whose time is null are dropped before the table is built.
            return new TableDefinition<HistoryFullFields>(result.Value.NoNulls(v => v.time))
            {
                Fields = request.Fields,
                ShowHeader = request.ShowHeader ? ShowHeader.Show : ShowHeader.Hide
            };
        }

        public bool TryCreateRequest(CallInfo call, out HistoryExcelRequest request)
        {
            if (!BaseParamsParser.TryCreateRequest(call, out request))
                return false;

            // At least one of Id or Isin must be given, otherwise the call fails with a generic
            // error.
            if (request.Id == 0 && request.Isin.IsNone())
                return request.SetGenericError("Не задан ни один из двух аргументов - 'Id' или 'Isin'.");



            // The ISIN is checked against the instrument cache only when no Id is given; a nonzero
            // Id skips that check.
            if (request.Id == 0 && !request.Isin.IsNone() &&
                    !_finToolCache.TryFindItem(request.Isin, out _))
            {
                return request.SetGenericError(BaseParamsParser.InvalidInstrumentId(request.Isin));
            }

            // The async field lookup runs on the thread pool and this synchronous method blocks on
            // its Result until it completes.
            var allowedFields = System.Threading.Tasks.Task.Run(async () => { return await _efirFieldsProvider.FieldsCodes(); }).Result;
            // Every requested field must be a known field code; the error lists all unknown ones
            // and points to the EfirFields reference function.
            var invalidFields = request.Fields.NotIn(allowedFields);

            if (invalidFields.HasAny())
                return request.SetGenericError(BaseParamsParser.InvalidArgument("Fields", invalidFields, new[] { "См. функцию-справочник EfirFields" }));

            // TradeSite is normalised: a four-letter board code is kept, a positive exchange
            // number becomes its string, and anything else becomes null without an error.
            request.TradeSite = GetExchangeOrBoardString(request.TradeSite, request);

            if (!request.Sort.IsNone())
            {
                // Expected form is "CODE = A|D"; for example "close = D" splits into "close " and
                // " D" and becomes "close DESC". Because empty parts are removed, "close=" gives
                // one part and "a=b=c" gives three, and both are rejected.
                var sortSplitted = request.Sort.Split(new[] { '=' }, StringSplitOptions.RemoveEmptyEntries);

                if (sortSplitted.Length != 2)
                    return request.SetGenericError("Аргумент 'Sort' имеет неправильный формат. Он должен иметь вид '<код поля> = <направление сортировки (A или D)'");

                // Any direction other than exactly "D" becomes ascending, so "d" or "X" sort
                // ascending; surrounding spaces are trimmed from both parts.
                request.Sort = sortSplitted[0].Trim() + " " + (sortSplitted[1].Trim() == "D" ? "DESC" : "ASC");
            }
            return true;
        }

        /// <summary>
        /// For example "TQBR" matches four Latin letters and is returned as is, "15" is returned as
        /// "15", and "0", "-3" or "TQB1" give null.
        /// </summary>
        public static string GetExchangeOrBoardString(object exchangeIdOrBoardId, ExcelInvokeParams request)
        {
            if (exchangeIdOrBoardId == null)
                return null;

            var boardIdNum = 0;

            var isBoardId = request.TryParse(exchangeIdOrBoardId, out string boardId) && Regex.IsMatch(boardId, "^[a-zA-Z]{4}$");
            // The integer parse is attempted only when the value is not a board code.
            var isExchangeId = !isBoardId && request.TryParse(exchangeIdOrBoardId, out boardIdNum) && boardIdNum > 0;

            if (!isBoardId && !isExchangeId)
                return null;

            if (!isBoardId)
                return boardIdNum.ToString();

            return boardId;
        }

        private static void ParseParams(HistoryExcelRequest request)
        {
            // When no params string is given and the instrument is identified, the dates and step
            // from the call are kept unchanged.
            if (request.Parameters.IsNone() && (request.Id > 0 || !request.Isin.IsNone()))
                return;

            // Once params are used, these defaults replace the call's values: from
            // DateTime.MinValue to now at a daily step, each of which a key can override.
            request.DateFrom = DateTime.MinValue;
            request.DateTo = DateTime.Now;
            request.Step = "1D";

            // Entries are split on ';' or ','; keys are upper-cased and values trimmed, so
            // "begdate=01.01.2020; step=1m" sets DateFrom and Step "1M".
            foreach (var list in request.Parameters.Split(new[] { ';', ',' }, StringSplitOptions.RemoveEmptyEntries))
            {
                var pair = list.Split(new[] { '=' }, StringSplitOptions.RemoveEmptyEntries);

                // A key without a value such as "ROWNUM=" splits into one part and is rejected.
                if (pair.Length != 2)
                    throw new ArgumentException($"Один из параметров аргумента 'params' имеет некорректный формат: {list}.");

                var key = pair[0].Trim().ToUpper();
                var val = pair[1].Trim();

                switch (key)
                {
                    case "BEGDATE":
                        if (BaseParamsParser.TryParse(val, out DateTime beginDate))
                            request.DateFrom = beginDate;
                        else
                            throw new ArgumentException($"Неправильный формат параметра {key}. Должен быть DD.MM.YYYY.");
                        break;
                    case "ENDDATE":
                        if (BaseParamsParser.TryParse(val, out DateTime endDate))
                            request.DateTo = endDate;
                        else
                            throw new ArgumentException($"Неправильный формат параметра {key}. Должен быть DD.MM.YYYY.");
                        break;
                    case "STEP":
                        request.Step = val.ToUpper();
                        break;
                    case "ROWNUM":
                        if (BaseParamsParser.TryParse(val, out int? rowNum))
                            request.RowNum = rowNum;
                        else
                            throw new ArgumentException("Неправильный формат параметра ROWNUM. Он должен быть целым числом.");
                        break;
                    default:
                        // Any key other than the four above aborts parsing.
                        throw new ArgumentException($"В списке 'params' задан неизвестный параметр: '{key}'");
                }
            }
        }

        public async Task<IEnumerable<HistoryFullFieldsEx>> GetHistoryAsync(TypedId instrumentId, DateTime dateFrom, DateTime dateTo, HistoryStep step, 
            IEnumerable<string> fields, int? rowsCount = null, bool official = false, string sortField = "TIME", 
            SortDirection sortDirection = SortDirection.Asc, string tradeSite = null)
        {
            SettingsValidator.EnsureValidPeriod((dateFrom, dateTo));

            // Allowed names are the archive field codes plus the property names of IRequestedCode,
            // so requested-code properties also pass validation.
            var fieldsHash = (await _efirFieldsProvider.FieldsCodes())
                .Concat(typeof(IRequestedCode).GetPropertyNames())
                .ToHashSetInvariant();

            // TIME is always queried; Distinct compares exactly, so "time" and "TIME" would both
            // stay.
            var queryFieds = fields.Concat(new[] { "TIME" }).Distinct();

            var invalidFields = queryFieds.Where(f => !fieldsHash.Contains(f));
            if (invalidFields.Any())
                throw new ArgumentException("Указаны некорректные поля: " + invalidFields.ToCommaDelimitedText(), nameof(fields));

            // A null sort field falls back to TIME.
            sortField = sortField ?? "TIME";
            if (!fieldsHash.Contains(sortField))
                throw new ArgumentException("Указано некорректное поле сортировки: " + sortField, nameof(sortField));

            // An empty trade site passes; otherwise it must be a known exchange id or board id.
            if (!await ValidateBoardAsync(tradeSite))
                throw new ArgumentException("Указан некорректный код площадки: " + tradeSite, nameof(tradeSite));

            // An unknown instrument gives one placeholder row carrying the requested code and a
            // not-found error instead of an exception.
            if(!ValidateInstrument(instrumentId, out long? issId, out string code, out var foundCode))
            {
                return new[] { new HistoryFullFieldsEx
                {
                    RequestedCode = instrumentId.Id,
                    RequestedType = instrumentId.Type,
                    RequestedCodeError = RennoTra.Models.RequestedCodeExtensions.GetErrorText(FindResult.NotFound, CacheType.Instrument)
                } };
            }

            // Step is sent as the enum's integer value, and sort as the field plus the first
            // letter of the direction name, e.g. Asc gives "TIME=A". ValidateInstrument sets
            // either issId or code.
            var historyRequest = new HistoryRequestEx
            {
                
                dateFrom = dateFrom,
                dateTo = dateTo,
                step = ((int)step).ToString(),
                rowNum = rowsCount,
                fields = queryFieds.ToArray(),
                sort = sortField + "=" + sortDirection.ToString().Substring(0, 1),
                official = official,
                isin = code,
                issId = issId,
                tradeSite = tradeSite,
                Code = foundCode
            };

            // A failed API call throws here instead of returning an empty list.
            var response = await _archiveApi.HistoryAsync(historyRequest).ValueOrThrow();

            // An empty result still yields one row holding the requested code and type.
            return response.HasAny() ? response : new[] { new HistoryFullFieldsEx
            {
                RequestedCode = instrumentId.Id,
                RequestedType = instrumentId.Type
            } };
        }

        public async Task<bool> ValidateBoardAsync(string exchangeOrBoardId)
        {
            if (exchangeOrBoardId.IsNone())
                return true;

            // A numeric value is checked against the exchange tree ids; any other value is checked
            // against MOEX board ids.
            if (int.TryParse(exchangeOrBoardId, out var exchangeId))
                return (await _infoApi.ExchangeTreeAsync().ValueOrThrow())
                    .Select(v => v.id)
                    .ToHashSet()
                    .Contains(exchangeId);

            return (await _moexProvider.GetBoardsAsync())
                .Select(v => v.BOARDID)
                .ToHashSetInvariant()
                .Contains(exchangeOrBoardId);
        }

        /// <summary>
        /// Uses only the first match of the first group returned by the trading-instruments cache.
        /// If its type is "Id_iss" the found Id becomes issId; otherwise code is set to the
        /// originally requested Id, not the found one. All outputs stay default when nothing is
        /// found.
        /// </summary>
        public bool ValidateInstrument(TypedId id, out long? issId, out string code, out TypedId foundCode)
        {
            issId = default;
            code = default;
            foundCode = default;

            var (foundItems, _) = _tradingInstrumentsCache.FindAllItems(new[] { id });

            if (!foundItems.Any())
                return false;

            foundCode = foundItems.First().First().Item1;

            // long.Parse throws if an Id_iss match has a non-numeric Id.
            if (foundCode.Type.EqualsInvariant("Id_iss"))
                issId = long.Parse(foundCode.Id);
            else
                code = id.Id;

            return true;
        }
    }   
}
