/*
 * Builds bond date-parameter data from instruments held in the fin-tool cache and the bond API,
 * either as a batch of rows or as a formatted table for one request. GetBondDateParamsAsync
 * resolves many typed ids: it fetches rows for bonds and appends error or empty rows for non-bonds
 * and for ids the cache lacks, so every requested id gets a row. GetTableAsync checks a single
 * instrument, loads its rows and the field catalogue, expands field groups, and maps the request's
 * display flags onto a table definition. Failures there are written to the request and signalled
 * by a null result.
 */
using Common;
using DataHubAdapter;
using Efir.DataHub.Models.Models.Bond;
using RennoTra.Caches;
using RennoTra.Log;
using RennoTra.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TableExtensions = Common.TableExtensions;

namespace RennoTra.Providers
{
    public class BondDateParamsProvider : IBondDateParamsProvider
    {
        /// <summary>
        /// Kinds of notes a request can ask for; NotDefined is an alias of None, so both compare
        /// equal.
        /// </summary>
        public enum NotesType
        {
            None,
            RusNotes,
            EngNotes,
            NotDefined = None
        }

        private readonly IBondApi _bondApi;
        private readonly IFinToolCache _finToolCache;
        private readonly IAddInLogger _logger;

        public BondDateParamsProvider(
            IBondApi bondApi,
            IFinToolCache finToolCache,
            IAddInLogger logger)
        {
            _bondApi = bondApi;
            _finToolCache = finToolCache;
            _logger = logger;
        }

        public async Task<IEnumerable<DateParamsTableFieldsEx>> GetBondDateParamsAsync(
            TypedId[] instrumentTypedIds, 
            DateTime? date = null)
        {
            // The cache splits the ids into found instruments, keyed by id, and ids it does not
            // know.
            var (boundsResult, notFoundInstruments) = _finToolCache.FindItems(instrumentTypedIds);

            // Ids of found instruments that are not bonds; they stay out of the API request.
            var notBonds = boundsResult.Where(instrument => !instrument.Value.IsBond())
                .Select(r => r.Key)
                .ToHashSet();

            // Each bond is requested by ISIN, or by registration code when the ISIN is null, for
            // the given date or else today converted with ToUnspecified.
            var instrumentsReq = boundsResult.Values.Where(instr => instr.IsBond())
                .Select(instr => new DateOptionsTableRequestEx
                {
                    symbol = instr.isincode ?? instr.regcode,
                    date = date ?? DateTime.Today.ToUnspecified(),
                    FintoolId = instr.fintoolid
                })
                .ToArray();

            // Rows come back only for the bonds sent; the steps below add rows for the other ids.
            var rr = await instrumentsReq.FetchAsync(r => _bondApi.DateOptionsTableAsync(r)).ValueOrThrow();

            // Non-bond codes are not in the request, so empty rows are added for them with the
            // error, and any returned row whose requested code and type match one is marked.
            if (notBonds != null && notBonds.Count > 0)
            {
                rr = rr.Concat(notBonds.Select(id => id.NewBlancRequestedItem<DateParamsTableFieldsEx>(null, true)).ToList());
                rr.ForEach(r =>
                {
                    if (notBonds.Contains(new TypedId(r.RequestedCode, r.RequestedType)))
                    {
                        r.RequestedCodeError = "Инструмент не является облигацией";
                    }
                });
            }

            // Ids missing from the cache get empty rows from a separate API call, so they still
            // appear in the result.
            if (notFoundInstruments.HasAny())
            {
                rr = rr.Concat(await _bondApi.DateOptionsTableEmptyAsync(notFoundInstruments));
            }

            return rr;
        }

        public async Task<TableExtensions.ITableDefinition> GetTableAsync(ParamsRequest request)
        {
            // Checks run in order: the id must be in the cache, must be a bond, and must have an
            // ISIN; each failure sets the request error and returns null.
            if (!_finToolCache.TryFindItem(request.Id, out SelectFintoolCacheFieldsEx instr))
            {
                request.SetGenericError(global::Common.BaseParamsParser.InvalidInstrumentId(request.Id));
                return null;
            }
            if (!instr.IsBond())
            {
                request.SetGenericError($"Инструмент {request.Id} не является облигацией");
                return null;
            }
            else if (instr.isincode.IsNone())
            {
                request.SetGenericError($"Невозможно получить параметры облигации: у инструмента {request.Id} нет кода ISIN");
                return null;
            }

            // Unlike the batch method, there is no registration-code fallback here, and the
            // request date is used as given.
            var req = new DateOptionsTableRequestEx 
            { 
                symbol = instr.isincode,
                date = request.Date,
                FintoolId = instr.fintoolid
            };
            var data = await _bondApi.DateOptionsTableAsync(req);
            // A failed load is reported through the request with the exception's full message, not
            // thrown.
            if (data.Fail)
            {
                request.SetGenericError("Ошибка при загрузке параметров облигации: " + data.Exception.FullMessage());
                return null;
            }

            var fieldsResult = await _bondApi.DateOptionsFieldsAsync();
            // A failed field catalogue load is passed to Unsuccessful with the logger, and the
            // method returns null without setting a request error.
            if (fieldsResult.Unsuccessful(_logger, "GetTableAsync"))
            {
                return null;
            }

            // Each field keeps its catalogue position i; ToDictionary throws if two fields share a
            // code.
            var fieldDefinitions = fieldsResult.Value.Select((row, i) => new BondDateField(row, i)).ToDictionary(f => f.Code);

            // With no fields requested, every catalogue field code is used.
            if (!request.Fields.HasAny())
            {
                request.Fields = fieldDefinitions.Select(f => f.Key).ToArray();
            }
            else
            {
                var groups = fieldDefinitions.GetAllGroups();
                var fields = new List<string>(request.Fields.Length);
                foreach (var f in request.Fields)
                {
                    // Group names are matched in upper case, so a request of fields X plus a group
                    // yields X followed by that group's fields; unknown names pass through
                    // unchanged.
                    if (groups.Contains(f.ToUpper()))
                    {
                        fields.AddRange(fieldDefinitions.GetFieldsInGroup(f));
                    }
                    else
                    {
                        fields.Add(f);
                    }
                }
                request.Fields = fields.ToArray();
            }

            var lang = request.ShowNames == NameType.Rus ? Language.Russian : Language.English;
            var showMode = request.ShowNames == NameType.Code ? CaptionShowMode.Code : CaptionShowMode.Name;
            // Codes missing from the catalogue get null captions and comments. Comments stay null
            // when ShowNotes is None, a header appears only when ShowNames is set, and IsString
            // lays the table out in a row.
            return new TableExtensions.TableDefinition<DateOptionsTableFields>(data.Value)
            {
                Orientation = request.IsString ? global::Common.TableExtensions.Orientation.Row : global::Common.TableExtensions.Orientation.Column,
                Fields = request.Fields,
                Captions = request.Fields.Select(f => 
                                fieldDefinitions.TryGetValue(f, out var fDef) 
                                ? fDef.GetTitle(showMode, lang)
                                : null),
                Comments = request.ShowNotes == NotesType.None 
                                ? null
                                : request.Fields.Select(f =>
                                        fieldDefinitions.TryGetValue(f, out var fDef)
                                            ? fDef.GetTitle(CaptionShowMode.Description, lang)
                                            : null),
                ShowHeader = request.ShowNames.HasValue 
                                ? global::Common.TableExtensions.ShowHeader.WithTitles 
                                : global::Common.TableExtensions.ShowHeader.None,
                ShowComments = request.ShowNotes.HasValue,
                CommentsLocation = request.ShowNames.HasValue ? global::Common.TableExtensions.CommentsLocation.BelowFields : global::Common.TableExtensions.CommentsLocation.Near
            };
        }
    }
}
