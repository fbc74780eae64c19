/*
 * Builds an Excel table of aggregated credit ratings for a list of instruments, shown per entity
 * (the instrument itself or its issuer, borrower or guarantor). The function resolves the
 * requested ids through the fintool cache, then starts one task per requested entity. Each task
 * builds a block that is one name column plus one column per scale wide, with one row per
 * requested id. Entity blocks are laid side by side starting at the calling cell. After all tasks
 * finish, every block is written to the sheet as a macro operation. The function returns the
 * block's top-left value for the calling cell itself.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Common;
using DataHubAdapter;
using Efir.DataHub.Models.Models.Rating;
using RennoTra.Caches;
using RennoTra.Common;
using RennoTra.Models;
using RennoTra.Operations;
using RennoTra.Providers;
using ExcelDna.Integration;
using Newtonsoft.Json.Serialization;
using Serilog;
using Autofac.Features.Indexed;
using RennoTra.LocalStorage;
using Newtonsoft.Json;
using NetOffice.OfficeApi;
using BridaZo.Common;
using Efir.DataHub.Models.Models.Info;

namespace RennoTra.EfirFunctions.Rating
{

    /// <summary>
    /// Функция, получения агрегированных рейтингов
    /// </summary>
    [Obsolete]
    class InstrumentRatingsAggFunction : BaseTableFunction
    {
        /// <summary>
        /// Scale code whose numeric value ranks a fund's organizers when one company must be chosen
        /// per row.
        /// </summary>
        private const string AGG_26 = "AGG_26";
        private readonly IFinToolCache _finToolCache;
        private readonly IInfoApi _infoApi;
        private readonly IRatingApi _ratingApi;
        /// <summary>
        /// Id type tag passed with organizer ids so the rating service reads them as company ids
        /// rather than ISINs.
        /// </summary>
        const string Fininstid = "FININSTID";

        /// <inheritdoc />
        /// <summary>
        /// Функция, получения агрегированных рейтингов
        /// </summary>
        public InstrumentRatingsAggFunction(
            FunctionRequirements requirements,
            IFinToolCache finToolCache,
            IOperationsFactory factory, IInfoApi infoApi, IRatingApi ratingApi) : base(requirements, factory)
        {
            _finToolCache = finToolCache;
            _infoApi = infoApi;
            _ratingApi = ratingApi;
        }

        /// <summary>
        /// Функция, получения агрегированных рейтингов
        /// </summary>
        [ExcelFunction(
            Description = "Загружает таблицу агрегированных рейтингов инструментов и связанных с ними компаний",
            Name = "InstrumentRatingsAgg",
            Category = "EFIR Functions",
            IsVolatile = false)]
        public object InstrumentRatingsAgg(
            [ExcelArgument(Name = "IDs", Description = "(Обязательный) Список идентификаторов инструментов")]
            object ids,
            [ExcelArgument(Name = "Date",
                Description = "(Обязательный) Рейтинги на эту дату - строка или ячейка в формате DD.MM.YYYY")]
            object date,
            [ExcelArgument(Name = "EntitiesList",
                    Description =
                        "(необязательный) Список, определяющий выводимые сущности (Fintool,Issuer,Borrower,Guarantor). По умолчанию Fintool")]
            [DefaultValue("Fintool")]
            [AcceptableValues("Fintool", "Issuer", "Borrower", "Guarantor")]
            object entities,
            [ExcelArgument(Name = "AggType",
                    Description = "Идентификатор типа агрегата. Допустимые значения: MIN, MAX. По умолчанию MAX")]
            [DefaultValue("MAX")]
            [AcceptableValues("MIN", "MAX")]
            object aggType,
            [ExcelArgument(Name = "UsingType",
                    Description =
                        "Вариант использования иностранных и российских рейтингов (действует только на российские компании)")]
            [DefaultValue(null)]
            [AcceptableValues("RUS", "BIG3", "COMPOSITE", "JURISDICTION", "MAX")]
            object usingType,
            [ExcelArgument(Name = "PriorityRA",
                    Description = "Приоритетное российское рейтинговое агентство. AKRA/EXPERT/MAX.")]
            [DefaultValue(null)]
            [AcceptableValues("AKRA", "EXPERT RA", "MAX")]
            object priorityRa,
            [ExcelArgument(Name = "Lang",
                Description = "(необязательный) язык надписей: 0-(умолчание) русский, 1-английский"),
            DefaultValue(Language.Russian)]
            object lang,
            [ExcelArgument(Name = "ShowCompanyName",
                    Description =
                        "(необязательный) Показ имени компании (0-не выводить, 1-(умолчание) краткое BridaZo, 2-полное BridaZo, 3-краткое СПАРК, 4-полное СПАРК, 5-краткое НРД, 6-полное НРД.")]
            [DefaultValue(ShowCompanyName.ShortBridaZo)]
            object companyName,
            [ExcelArgument(Name = "Scale",
                    Description =
                        "(необязательный) Список шкал, по которым будет выводиться результат (agg_L5,agg_L10,agg_L12,agg_L26). По умолчанию agg_L26.")]
            [DefaultValue("AGG_L26")]
            [AcceptableModel(typeof(SecurityRatingsAggFields))]
            object scale)

        {
            // Validates and collects all Excel arguments. An error here is returned to the cell
            // before any request is built.
            var prepared = PrepareCall(
                MethodBase.GetCurrentMethod(),
                ids, date, entities, aggType, usingType, priorityRa, lang, companyName, scale);
            if (prepared.HasError)
            {
                return prepared.Error;
            }
            if (!BaseParamsParser.TryCreateRequest(prepared, out InstrumentRatingsAggregatedRequest request))
            {
                return ErrorReport(request);
            }

            // Conversion and data loading happen inside this lambda, after the request object has
            // been created successfully.
            return ReturnCall(prepared, request, () =>
            {
                //Conversion
                request.CompanyNameString = request.CompanyName.GetCompanyNameCode(request.Lang);
                // The short argument value "EXPERT" is rewritten to the agency name "EXPERT RA",
                // the form used in the list of acceptable values.
                if (request.PriorityRa == "EXPERT")
                {
                    request.PriorityRa = "EXPERT RA";
                }

                var (securitiesDict, notFoundDict) = _finToolCache
                    .FindItems(request.Ids.ToTypedIds());

                // Unknown ids only fail the call when none of the ids were found. Otherwise they
                // become a warning, and their rows stay in the output with empty names and
                // ratings.
                var notFoundInstrumentIds = notFoundDict.Keys.GetIds();
                if (notFoundInstrumentIds.Any())
                {
                    if (!securitiesDict.Any())
                    {
                        return NotFoundInstrumentIdError(prepared, notFoundInstrumentIds, "IDs");
                    }
                    request.Warnings.Add(BaseParamsParser.NotFoundInstrumentId(notFoundInstrumentIds));
                }
                var securities = securitiesDict.Values;
                // The entity index i chooses the horizontal block, so entity order in the argument
                // fixes the column order on the sheet.
                var tasks = request.Entities.Select((entity, i) => NewTaskByName(entity, request, CalcReference(request.Caller, i), securities)).ToArray();
                // Blocks until every entity table is built. A task that throws, for example the
                // companies task after recording its error, surfaces here.
                Task.WaitAll(tasks);
                if (prepared.HasError)
                {
                    return ExcelError.ExcelErrorValue;
                }
                // Each block becomes one array-to-range operation. The flag passed with it tells
                // whether that block overlaps the calling cell.
                new List<IExcelOperation>(tasks.Select(task =>
                    Factory.ArrayToRangeOperation(task.Result.Rectangle, task.Result.Data,
                        task.Result.Rectangle.IntersectsWith(request.Caller)))).PerformOperationsAsMacro();
                // Block 0 starts at the caller's own row and column, so its [0,0] value is what
                // the formula cell itself shows. An empty or missing block gives "".
                var taskData = tasks.FirstOrDefault()?.Result.Data;
                return taskData?.Length == 0 ? "" : taskData?[0, 0] ?? "";

                ExcelReference CalcReference(ExcelReference reference, int i)
                {
                    // With 4 ids and 2 scales, each block is 3 columns wide. Entity i = 1 covers
                    // rows RowFirst..RowFirst+3 and columns ColumnFirst+3..ColumnFirst+5.
                    return new ExcelReference(
                        reference.RowFirst,
                        reference.RowFirst + request.Ids.Length - 1,
                        reference.ColumnFirst + (request.Scale.Length + 1) * i,
                        reference.ColumnFirst + (request.Scale.Length + 1) * (i + 1) - 1,
                        reference.SheetId);
                }
            });
        }

        /// <summary>
        /// Maps an entity name to its table builder. Guarantor also includes organizers in the
        /// credit-enhancement role. Any other name yields an empty 0×0 block at the given
        /// reference.
        /// </summary>
        private async Task<TaskResult> NewTaskByName(string entity, InstrumentRatingsAggregatedRequest request, ExcelReference reference, IEnumerable<SelectFintoolCacheFieldsEx> securities)
        {
            return entity switch
            {
                "Fintool" => await new AggRatingTableSecurities(request, reference, _ratingApi, securities).GetTable(),
                "Issuer" => await new AggRatingTableCompanies(request, new List<OrgRoles>() { OrgRoles.Issuer }, reference, _infoApi, _ratingApi, securities)
                    .GetTable(),
                "Borrower" => await new AggRatingTableCompanies(request, new List<OrgRoles>() { OrgRoles.Borrower }, reference, _infoApi, _ratingApi, securities)
                    .GetTable(),
                "Guarantor" => await new AggRatingTableCompanies(request, new List<OrgRoles>() { OrgRoles.Guarantor, OrgRoles.CreditEnhancement }, reference, _infoApi, _ratingApi, securities)
                    .GetTable(),
                _ => await Task.Run(() => new TaskResult { Rectangle = reference, Data = new object[0, 0] })
            };
        }

        /// <summary>
        /// Builds one entity block for companies linked to the instruments through the given
        /// organizer roles, one row per requested id.
        /// </summary>
        class AggRatingTableCompanies
        {
            private readonly List<OrgRoles> _orgRoles;
            private readonly InstrumentRatingsAggregatedRequest _request;
            private readonly ExcelReference _reference;
            private readonly IInfoApi _infoApi;
            private readonly IRatingApi _ratingApi;
            private readonly IEnumerable<SelectFintoolCacheFieldsEx> _securities;

            public AggRatingTableCompanies(InstrumentRatingsAggregatedRequest request, List<OrgRoles> orgRoles, ExcelReference reference, IInfoApi infoApi, IRatingApi ratingApi, IEnumerable<SelectFintoolCacheFieldsEx> securities)
            {
                _request = request;
                _orgRoles = orgRoles;
                _reference = reference;
                _infoApi = infoApi;
                _ratingApi = ratingApi;
                _securities = securities;
            }

            public async Task<TaskResult> GetTable()
            {
                try
                {
                    // A security with no fintoolid contributes 0 to the id list. Duplicates are
                    // removed before the organizer lookup.
                    var securitiesIds = _securities.Select(s => s.fintoolid ?? 0).Distinct().ToList();
                    // The synchronous organizer lookup runs on the thread pool so the entity tasks
                    // can overlap.
                    var organizers = await Task.Run(() => _infoApi.OrganizersByFintoolIds(securitiesIds,
                        _orgRoles.Select(r => (long)r)));
                    // Organizer company ids are deduplicated and turned into strings, because the
                    // rating request takes typed string ids.
                    var organizersIds = organizers.Select(org => org.fininstid).Distinct().Select(id => id.ToString()).ToArray();

                    var response = _ratingApi.GetCompanyRatingsAggV2(organizersIds.ToTypedIds(Fininstid),
                        _request.AggType,
                        _request.UsingType,
                        _request.PriorityRa,
                        _request.CompanyNameString,
                        _request.Date);
                    // A rating-service error does not stop the table. It is added as a warning,
                    // and a missing company list is treated as empty.
                    if (response.Error.Is())
                    {
                        _request.Warnings.Add(response.Error);
                    }

                    var companyRatings = response.companies ?? new List<AggCompany>();

                    // Each requested id is matched to its first cached security by ISIN. If none
                    // is found, a placeholder with only the ISIN is used and no organizers match
                    // it. The security's organizers are then narrowed to the single best-rated
                    // company, and that company's rating entry is joined by code.
                    IEnumerable<IEnumerable<object>> data =
                        (from isin in _request.Ids
                         join secInfo in _securities
                             on isin equals secInfo.isincode into secInfos
                         select secInfos.FirstOrDefault() ?? new SelectFintoolCacheFieldsEx { isincode = isin } into info
                         join company in organizers
                             on info.fintoolid equals company?.fintoolid into orgs
                         select CompanyWithMaxRating(orgs, companyRatings) into company
                         join compRating in companyRatings
                             on company?.fininstid?.ToString() equals compRating.code into ratings
                         select new CompaniesTableRow
                         {
                             // If no rating matches the chosen company, Company is null here, and
                             // the row gets an empty name.
                             Company = ratings.FirstOrDefault(),
                             Ratings = ratings.SelectMany(r => r.agg_scales)
                         })
                        .Select(CreateRow);

                    // Each row is the company name followed by one value per requested scale, so
                    // the width is Scale.Length + 1.
                    return new TaskResult { Rectangle = _reference, Data = data.ToArray2D(_request.Scale.Length + 1) };
                }
                catch (Exception e)
                {
                    // The exception message is stored on the call info before rethrowing, so the
                    // task faults with the error already recorded.
                    _request.CallInfo.SetError(e.Message ?? "");
                    throw;
                }
            }

            private static OrganizersFields CompanyWithMaxRating(IEnumerable<OrganizersFields> organizers, IEnumerable<AggCompany> companyRatings)
            {
                // Inner join, so organizers without a rating entry are dropped. When none has one,
                // the method returns null and the row stays empty.
                var aggrRatings = from guarantor in organizers
                                  join maxRating in companyRatings
                                      on guarantor.fininstid.ToString() equals maxRating.code
                                  select new { Company = guarantor, Ratings = maxRating.agg_scales };

                // Sorts ascending by the AGG_26 numeric value and takes the last item, which is
                // the highest-valued company. Among equal values, the organizer that comes later
                // in the input wins. A company with no AGG_26 value sorts as lowest when value_n
                // is nullable.
                return aggrRatings.OrderBy(row => row?.Ratings.FirstOrDefault(s => s.scale == AGG_26)?.value_n).LastOrDefault()?.Company;
            }

            private IEnumerable<object> CreateRow(CompaniesTableRow row)
            {
                return CreateHeaderRow(row).Concat(CreateRatings(row));
            }

            internal static List<string> CreateHeaderRow(CompaniesTableRow row)
            {
                // The first cell holds the company name, or null when no rating entry matched.
                return new List<string>() { row.Company?.company_name };
            }

            /// <summary>
            /// Produces the row's value for each requested scale, in request order.
            /// </summary>
            IEnumerable<object> CreateRatings(CompaniesTableRow row)
            {
                //not parallel — inside main parallel tasks
                return _request.Scale.Select(field => row.ValueOf(field));
            }
        }


        /// <summary>
        /// Builds the block for the instruments themselves: one row per requested id, holding a
        /// nickname and aggregated values.
        /// </summary>
        class AggRatingTableSecurities
        {
            /// <summary>
            /// Circulation statuses that GetMainIssue ranks first when one ISIN maps to several
            /// cached securities.
            /// </summary>
            private readonly List<string> _statuses = new List<string>() { "В обращении", "Размещается", "Размещен" };
            private readonly InstrumentRatingsAggregatedRequest _request;
            private readonly ExcelReference _reference;
            private readonly IRatingApi _ratingApi;
            private readonly IEnumerable<SelectFintoolCacheFieldsEx> _securities;

            public AggRatingTableSecurities(InstrumentRatingsAggregatedRequest request, ExcelReference reference, IRatingApi ratingApi, IEnumerable<SelectFintoolCacheFieldsEx> securities)
            {
                _request = request;
                _reference = reference;
                _ratingApi = ratingApi;
                _securities = securities;
            }


            public async Task<TaskResult> GetTable()
            {
                // The synchronous rating call runs on the thread pool. Partial failures still
                // return data and only add a warning.
                var response = await Task.Run(() =>
                {
                    // The service is queried with a distinct, ordered copy of the ids. Rows are
                    // still produced from the original list, so duplicates and order in the
                    // request are kept.
                    var requestResult = _ratingApi.GetSecurityRatingsAggV2(_request.Ids.AsDistinctOrderedList(),
                        _request.AggType,
                        _request.UsingType,
                        _request.PriorityRa,
                        _request.Date);
                    if (requestResult.HasErrors)
                    {
                        _request.Warnings.Add("Некоторые рейтинги не были получены из-за ошибок");
                    }

                    return requestResult;
                });

                // A null response gives an empty rating list, so every row keeps its nickname with
                // empty ratings.
                var ratings = response?.instruments ?? new List<AggInstrument>();

                // For each requested id, the cached securities with that ISIN are reduced to one
                // main issue. Its ratings are then matched by comparing fintoolid as a string with
                // the rating code.
                var data =
                    from isin in _request.Ids
                    join secInfo in _securities
                        on isin equals secInfo.isincode into secInfos
                    select GetMainIssue(secInfos) into fintool
                    join rating in ratings
                        on fintool?.fintoolid.ToString() equals rating.code into fintoolRatings
                    select CreateRow(fintool, fintoolRatings);

                // As with companies, each row is the nickname followed by one value per scale,
                // giving Scale.Length + 1 columns.
                return new TaskResult
                {
                    Rectangle = _reference,
                    Data = data.Select(row => CreateHeaderRow(row).Concat(CreateRatings(row))).ToArray2D(_request.Scale.Length + 1)
                };
            }

            internal static SecurityTableRow CreateRow(SelectFintoolCacheFieldsEx fintool, IEnumerable<AggInstrument> ratings)
            {
                // Only the first matching rating entry is used. With none, the row gets an empty
                // scale list.
                return new SecurityTableRow { Key = fintool, Ratings = ratings?.FirstOrDefault()?.agg_scales ?? new List<AggScale>() };
            }

            internal static List<string> CreateHeaderRow(SecurityTableRow row)
            {
                // The header cell is the chosen security's nickname, or null when no security
                // matched the id.
                return new List<string>() { row.Key?.nickname };
            }

            IEnumerable<object> CreateRatings(SecurityTableRow row)
            {
                //not parallel — inside main parallel tasks
                return _request.Scale.Select(field => row.ValueOf(field));
            }

            /// <summary>
            /// Picks one representative security per ISIN by a fixed priority chain. An empty group
            /// gives null.
            /// </summary>
            private SelectFintoolCacheFieldsEx GetMainIssue(IEnumerable<SelectFintoolCacheFieldsEx> secInfos)
            {
                if (secInfos == null) return null;
                
                // Ranking, for example: with a redeemed issue and a placed one, the placed issue
                // wins on status. Two equally ranked shares are split by the earlier regdate, and
                // the last key prefers an issue that reports itself as main.
                return secInfos.OrderBy(s => _statuses.Contains(s.status) ? 0 : 1) //actual status first
                    .ThenBy(s => s.status == "Погашен" ? 0 : 1) //else redeemed
                    .ThenBy(s => s.IsShare() || string.IsNullOrEmpty(s.fintooltype) ? 0 : 1) //else shares or untyped
                    .ThenBy(s => s.regdate) //else earliest date
                    .ThenBy(s => s.IsMainIssue() ? 0 : 1)
                    .FirstOrDefault(); //else any of those that left
            }
        }

        /// <summary>
        /// Pairs a built block of cell values with the sheet rectangle it must be written to.
        /// </summary>
        private struct TaskResult
        {
            public object[,] Data { get; set; }

            public ExcelReference Rectangle { get; set; }
        }
    }
}
