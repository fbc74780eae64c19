/*
 * Implements an Excel worksheet function that returns liquidity-rating parameters for a range of
 * instrument identifiers as a table placed next to the calling cell. The call is first prepared
 * and parsed into a request, which checks room for headers and position-array lengths and defaults
 * the date. Identifiers are then resolved through the fintool cache and kept only where the rating
 * applies, judged with a listing level fetched from the bond API. Rating rows are loaded for the
 * working day resolved from the request date. Each requested id is paired with its row or a
 * placeholder, and LiquidityCalculator fills values the provider left empty before the table is
 * laid out.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using Common;
using Common.TableExtensions;
using DataHubAdapter;
using Efir.DataHub.Models.Requests.V2.Bond;
using RennoTra.Caches;
using RennoTra.Commands;
using RennoTra.Models;
using RennoTra.Models.SheetFunctions;
using RennoTra.Operations;
using RennoTra.Providers;
using ExcelDna.Integration;

namespace RennoTra.EfirFunctions
{
    internal class LiqRatingParamsFunction : BaseTableFunction
    {
        /// <summary>
        /// Dependencies arrive through the constructor and are only read afterwards; the archive,
        /// bond and info APIs are used directly for the listing-level check and handed on to
        /// LiquidityCalculator.
        /// </summary>
        private readonly ILiqRatingParamsProvider _liqRatingParamsProvider;
        private readonly IArchiveApi _archiveApi;
        private readonly IInfoApi _infoApi;
        private readonly IBondApi _bondApi;
        private readonly IFinToolCache _finToolCache;
        private readonly IWorkingDaysProvider _workingDaysProvider;
        private readonly IEfirMapper _mapper;
        private readonly IUniversalFieldsProvider _fieldsProvider;

        public LiqRatingParamsFunction(FunctionRequirements requirements, ILiqRatingParamsProvider liqRatingParamsProvider, IArchiveApi archiveApi, IInfoApi infoApi, IBondApi bondApi, IFinToolCache finToolCache, IOperationsFactory factory, IWorkingDaysProvider workingDaysProvider, IEfirMapper mapper, IUniversalFieldsProvider fieldsProvider)
            : base(requirements, factory)
        {
            _liqRatingParamsProvider = liqRatingParamsProvider;
            _archiveApi = archiveApi;
            _infoApi = infoApi;
            _bondApi = bondApi;
            _finToolCache = finToolCache;
            _workingDaysProvider = workingDaysProvider;
            _mapper = mapper;
            _fieldsProvider = fieldsProvider;
        }


        [ExcelFunction(Description = "Рейтинг ликвидности инструментов", Category = "EFIR Functions", IsVolatile = false, IsMacroType = true)]
        public object LiqRatingParams(
            [ExcelArgument(Name = "IDs", Description = "Диапазон ячеек с идентификаторами инструментов: ISIN, RegCode, NRD, Fintool ID", AllowReference = true)]
            object ids,
            [ExcelArgument(Name = "Date", Description = "(необязательный) данные на эту дату. Строка или ячейка в формате: DD.MM.YYYY", AllowReference = true), DefaultValue((string)null)]
            object date,
            [ExcelArgument(Name = "Fields", Description = "(необязательный) набор полей вывода данных", AllowReference = true), DefaultValue((string)null), AcceptableModel(typeof(LiqRatingParamsFields))]
            object fields,
            [ExcelArgument(Name = "Lang", Description = "(необязательный) язык надписей: 0-(умолчание) русский, 1-английский"), DefaultValue(Language.Rus)]
            object lang,
            [ExcelArgument(Name = "IsColumn", Description = "(необязательный) компоновка: 0-(умолчание) строка, 1-столбец", AllowReference = true), DefaultValue(Orientation.Row)]
            object orientation,
            [ExcelArgument(Name = "ShowTitleFields", Description = "(необязательный) показывать заголовки полей: 0-не показывать, 1-код", AllowReference = true), DefaultValue(false)]
            object showTitleFields,
            [ExcelArgument(Name = "AutoClean", Description = "(необязательный) Количество столбцов, которые необходимо очищать", AllowReference = true), DefaultValue((string)null)]
            object autoCleanColumns,
            [ExcelArgument(Name = "PositionRub", Description = "(необязательный) Стоимость позиции в рублях, по умолчанию равен 0", AllowReference = true), DefaultValue((string)null)]
            object positionRub,
            [ExcelArgument(Name = "PositionCnt", Description = "(необязательный) Размер позиции в штуках, по умолчанию равен 0", AllowReference = true), DefaultValue((string)null)]
            object positionCnt,
            [ExcelArgument(Name = "Nu", Description = "(необязательный) Величина потерь в %, по умолчанию равен 1", AllowReference = true), DefaultValue(1d)]
            object nu,
            [ExcelArgument(Name = "LiqTerm", Description = "(необязательный) Срок ликвидации в днях, по умолчанию равен 10", AllowReference = true), DefaultValue(10)]
            object liqTerm,
            [ExcelArgument(Name = "RecalculateDuration", Description = "(необязательный) флаг, определяющий, какую дюрацию использовать в расчёте: 0 - значение модифицированной дюрации на ближайшую инструмента по цене последней сделки на дату; 1 - модифицированную дюрацию, вычисленную с учётом значений PositionRub и PositionCnt", AllowReference = true), DefaultValue(false)]
            object recalculateDuration)
        {
            MarkFunctionAsNonVolatile();

            // Arguments go in declaration order alongside the method's reflection metadata, so
            // adding or moving a parameter means updating this array to match.
            var prepared = PrepareCall(System.Reflection.MethodBase.GetCurrentMethod(), new object[]
            {
                ids,
                date,
                fields,
                lang,
                orientation,
                showTitleFields,
                autoCleanColumns,
                positionRub,
                positionCnt,
                nu,
                liqTerm,
                recalculateDuration
            });

            // A failure while preparing the call is returned to the cell as-is, before any request
            // is parsed.
            if (prepared.HasError)
            {
                return prepared.Error;
            }

            // On failure the request carries the message set through SetGenericError, which
            // ErrorReport turns into the cell result.
            if (!TryCreateRequest(prepared, out var request))
            {
                return ErrorReport(request);
            }

            return ReturnCall(prepared, request,
                () =>
                {
                    // FindItems splits the requested ids into instruments found in the cache and
                    // unrecognized ones keyed by their typed id.
                    var (acceptable, unrecognized) = _finToolCache.FindItems(request.Ids.ToTypedIds());

                    var notFoundInstrumentsIds = unrecognized.Keys.GetIds();
                    // Only when no id resolves does the whole call end with a not-found result;
                    // partial misses become a warning and processing continues with the found
                    // instruments.
                    if (!acceptable.Any())
                    {
                        return NotFoundInstrumentIdErrorAsWarning(prepared, notFoundInstrumentsIds, "IDs");
                    }
                    if (notFoundInstrumentsIds.Any())
                    {
                        request.Warnings.Add(BaseParamsParser.NotFoundInstrumentId(notFoundInstrumentsIds));
                    }
                    var acceptableFintools = acceptable;
                    // IsCorrectable gets each cached instrument, the request date (never null here
                    // because TryCreateRequest defaults it) and a callback that asks the bond API
                    // for date options by ISIN and date. The callback blocks on the async call
                    // because the filter is synchronous, and a response with no value yields a
                    // null listing level.
                    var rightFintool = acceptableFintools
                        .Where(ftc => SelectFintoolCacheFieldsExt.IsCorrectable(ftc.Value, request.Date!.Value,
                            (fintool, actualDate) => Task.Run(async () =>
                                await _bondApi.DateOptionsAsync<DateOptionsRequest, Efir.DataHub.Models.Models.Bond.DateOptionsResponse>(
                                    new DateOptionsRequest()
                                    {
                                        symbol = fintool.isincode,
                                        date = actualDate
                                    })).Result.Value?.ListingLevel))
                        .ToDictionary(k => k.Key, k => k.Value);

                    // Instruments dropped by the filter are found by fintoolid and listed in a
                    // warning; for example, three resolved instruments with two passing produce a
                    // warning naming the third.
                    if (rightFintool.Count < acceptableFintools.Count())
                    {
                        var listLoad = string.Join(", ", acceptableFintools
                            .Where(ftc => !rightFintool.Any(acc => acc.Value.fintoolid == ftc.Value.fintoolid))
                            .Select(ftc => ftc.Key).GetIds());
                        request.Warnings.Add(BaseParamsParser.GenericMessage("Рейтинг ликвидности к следующим инструментам не применим: " + listLoad));
                    }
                    // The async load is run on the thread pool and awaited synchronously, because
                    // this lambda must return a result directly.
                    var rows = Task.Run(async ()
                        => await GetLiqRatingAsync(
                            request, rightFintool)).Result;
                    // A null result from the load is reported to the cell as #VALUE!.
                    if (rows == null)
                    {
                        return ExcelError.ExcelErrorValue;
                    }

                    var calculator = new LiquidityCalculator(request, _archiveApi, _bondApi, _infoApi);
                    // GroupJoin yields exactly one element per requested id, in request order,
                    // including duplicates and unresolved ids. The key is the cached fintoolid as
                    // a string, matched against each row's id. A null key, from an unknown id or
                    // one without a fintoolid, matches no row.
                    var updatedRows = request.Ids.GroupJoin(rows,
                        id =>
                        {
                            return _finToolCache.TryFindItem(id, out var fintool) ? fintool.fintoolid is {} fId ? fId.ToString() : null : null;
                        },
                              row => row.id,
                        (id, flds) =>
                        {
                            // When several rows share an id the first is used; when none matches,
                            // a placeholder keeps the id's slot in the output.
                            return flds.FirstOrDefault() ?? CreateEmptyRow(id);
                        }).Select((row, requestIndex) =>
                    {
                        return UpdateRow(calculator, row, requestIndex);
                    });

                    // Headers show field names for Russian and field codes otherwise, and are
                    // suppressed entirely when ShowTitleFields is off.
                    var shareOrderBy = request.Lang == Language.Rus ? ShowHeader.Name : ShowHeader.Code;
                    var show = !request.ShowTitleFields ? ShowHeader.None : shareOrderBy;
                    var allFields = _fieldsProvider.GetFields<LiqRatingParamsFields>();
                    // With no Fields argument, only the fields flagged as default are output.
                    var fields = !request.Fields.HasAny()
                        ? allFields.Where(v => v.IsDefault).Select(v => v.Code)
                        : request.Fields;
                    var selected = allFields.GetSelectedTuple(fields, ShowHeader.None);
                    ITableDefinition<LiqRatingParamsFields> builder = new TableDefinition<LiqRatingParamsFields>(updatedRows)
                    {
                        Orientation = request.Orientation == Orientation.Row ? Orientation.Row : Orientation.Column,
                        Captions = selected.Captions,
                        ShowHeader = show,
                        HeaderBeforeFormula = true,
                        Fields = fields,
                        FieldsUsage = DataUsage.Always
                    };
                    // When the range the table would occupy, computed from the calling cell,
                    // intersects the request's input ranges, nothing is written and an
                    // intersection error is returned.
                    if (request.IntersectsWith(builder.GetEntireRange(request.Caller)))
                    {
                        return IntersectionError(prepared);
                    }
                    // The cleared area is as wide as the larger of the field count and AutoClean
                    // and as tall as the id count; with four fields and AutoClean 6, six columns
                    // are cleared.
                    if (request.AutoCleanColumns > 0)
                    {
                        request.ClearUsedRange(Factory,
                            Math.Max(fields.Count(), request.AutoCleanColumns), request.Ids.Length);
                    }
                    return builder.RowsToTableOperation(request.Caller, Factory);
                });
        }

        private async Task<IEnumerable<LiqRatingParamsFields>> GetLiqRatingAsync(
            LiqRatingParamsRequest request,
            IDictionary<TypedId, SelectFintoolCacheFieldsEx> acceptableFintools)
        {
            // An empty set returns an empty list without calling the provider, so the caller's
            // null check does not fire for it.
            if (!acceptableFintools.Any()) { return new List<LiqRatingParamsFields>(); }
            IEnumerable<string> fintoolIds = acceptableFintools.Select(fintool => fintool.Value.fintoolid.ToString() ?? "");
            // Ratings are looked up for the working day returned for the request date, not for the
            // raw date.
            var dateForSearch = await _workingDaysProvider.GetPreviousOrCurrentAsync((DateTime) request.Date!);
            var rows = await _liqRatingParamsProvider.GetLiqRatingParamsAsync(fintoolIds.ToTypedIds(), dateForSearch);
            // A null provider result records an error message on the request.
            if (rows == null)
            {
                request.SetGenericError("Ошибка при получении рейтинга ликвидности");
            }
            return rows.MapTo<LiqRatingParamsFields>(_mapper);
        }

        /// <summary>
        /// Builds the row shown for an id with no rating data. Unknown ids get only the raw id,
        /// copied into isincode as well. Cached instruments also carry their identification fields
        /// and market volume, so the row still identifies the instrument.
        /// </summary>
        private LiqRatingParamsFields CreateEmptyRow(string id)
        {
            if (!_finToolCache.TryFindItem(id, out var fintool))
            {
                return new LiqRatingParamsFields()
                {
                    id = id,
                    isincode = id
                };
            }
            return new LiqRatingParamsFields()
            {
                id = id,
                isincode = id,
                regcode = fintool.regcode,
                nrdcode = fintool.nrdcode,
                fintoolid = fintool.fintoolid,
                nickname = fintool.nickname,
                fullname = fintool.fullname,
                summarketvol = fintool.summarketvol
            };
        }

        /// <summary>
        /// Works on a shallow clone so the provider's row is not modified, while the calculator
        /// receives the original. Calculated values only fill fields that are null, so provider
        /// values always win. A missing calculation result leaves the fields null, and duration is
        /// converted to decimal.
        /// </summary>
        private LiqRatingParamsFields UpdateRow(LiquidityCalculator calculator, LiqRatingParamsFields liqParams, int requestIndex)
        {
            var p = liqParams.CreateShallowClone();
            var lq = calculator.Calculate(liqParams, requestIndex);
            p.Dlt = p.Dlt ?? lq?.Dlt;
            p.duration = p.duration ?? (lq?.Duration is { } r ? Convert.ToDecimal(r) : (decimal?)null);
            p.HLQ = p.HLQ ?? lq?.Hlq;
            p.LiqAdjustment = p.LiqAdjustment ?? lq?.LiqAdjustment;
            p.V0 = p.V0 ?? lq?.V0;
            return p;
        }
        /// <summary>
        /// Validation order matters: the base parser must succeed before the header-space and array
        /// checks run, and the date default is applied only when every check passes.
        /// </summary>
        private bool TryCreateRequest(CallInfo callInfo, out LiqRatingParamsRequest request)
        {
            if (!BaseParamsParser.TryCreateRequest(callInfo, out request)) { return false; }
            // Headers go above the formula in row layout or to its left in column layout, so a
            // formula in the first row or first column has no room for them; OutCellRow and
            // OutCellColumn are zero-based.
            if (request.ShowTitleFields)
            {
                var horizontal = request.Orientation == Orientation.Row;
                if (horizontal && request.OutCellRow == 0)
                {
                    return request.SetGenericError(
                        "Нет места для вывода заголовков, функция должна располагаться не выше второй строки.");
                }

                if (!horizontal && request.OutCellColumn == 0)
                {
                    return request.SetGenericError(
                        "Нет места для вывода заголовков, функция должна располагаться не левее второго столбца.");
                }
            }

            // Both position arguments are parsed against the number of ids.
            request.PositionRubDec = ParseArrayOrCloneValue<decimal?>(request.Ids.Length, request.PositionRub);
            request.PositionCntDec = ParseArrayOrCloneValue<decimal?>(request.Ids.Length, request.PositionCnt);
            // Lengths are compared only when both position arrays have values; three ids with two
            // PositionRub values is rejected.
            if (request.PositionRubDec.HasAny() && request.PositionCntDec.HasAny())
            {
                if (request.Ids.Length != request.PositionRubDec.Length
                    || request.Ids.Length != request.PositionCntDec.Length)
                {
                    return request.SetGenericError(
                        "Массивы IDs, PositionRub и PositionCnt должны быть одинаковой длины.");
                }
            }

            // Defaulting to today guarantees a non-null Date, which the filtering and loading
            // steps dereference without checks.
            request.Date ??= DateTime.Today.ToUnspecified();
            return true;
        }
    }
}
