/*
 * Implements an Excel worksheet function that loads rating data for a list of companies and writes
 * it as a table starting at the calling cell, with optional header rows above it. The entry point
 * validates the arguments, `CreateRequest` turns them into a `CompanyRatingsTableRequest`, and
 * `GetMultiCompanyRatings` builds the result through the rest of the class. That method resolves
 * the requested ratings against the provider's rating list and reorders them with
 * `GroupAndSortRatings`, which parses the GroupAndSort string into grouping commands. It then
 * fetches one row per company and rating, lays out the value grid and collects header cell merges,
 * including the group rows from `CreateGroupAndSortHeaderData`. The grouping step fills
 * `levelToGroupsAndCounters`, and the header step reads that same list to place group labels over
 * the same columns.
 */
using Common;
using Common.TableExtensions;
using DataHubAdapter;
using RennoTra.Caches;
using RennoTra.Common;
using RennoTra.EfirFunctions.Rating;
using RennoTra.Models;
using RennoTra.Models.SheetFunctions;
using RennoTra.Operations;
using RennoTra.Providers;
using ExcelDna.Integration;
using NetOffice.ExcelApi.Enums;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;

namespace RennoTra.EfirFunctions.Rating
{
    partial class CompanyRatingsTableFunction : BaseTableFunction
    {
        /// <summary>
        /// Injected dependencies. They are assigned once in the constructor and are used only to
        /// read rating lists, rating action fields and cached company data.
        /// </summary>
        private readonly IRatingComProvider _ratingComProvider;
        private readonly IResourceFieldsProvider _resourceFieldsProvider;
        private readonly IEfirMapper _mapper;
        private readonly ICompaniesCache _companiesCache;

        public CompanyRatingsTableFunction(FunctionRequirements requirements
            , IRatingComProvider ratingComProvider
            , IResourceFieldsProvider resourceFieldsProvider
            , IEfirMapper mapper
            , IOperationsFactory factory
            , ICompaniesCache companiesCache) : base(requirements, factory)
        {
            _ratingComProvider = ratingComProvider;
            _resourceFieldsProvider = resourceFieldsProvider;
            _mapper = mapper;
            _companiesCache = companiesCache;
        }

        [ExcelFunction(Description = "Загружает таблицу рейтингов компаний"
            , Category = "EFIR Functions", IsMacroType = true, IsVolatile = false)]
        public object CompanyRatingsTable(
            [ExcelArgument(Name = "Codes and Types", Description = "Диапазон ячеек с кодами компаний и (опционально) типами этих кодов", AllowReference = true)] object codes
            , [ExcelArgument(Name = "Date", Description = "Рейтинги на эту дату - строка или ячейка в формате DD.MM.YYYY", AllowReference = true)] object date
            , [ExcelArgument(Name = "Ratings", Description = "Список нужных рейтингов компаний через запятую", AllowReference = true)] object companyRatings
            , [ExcelArgument(Name = "Fields", Description = "(необязательный) Поля рейтинга: Last, LastDate, Change, Outlook, Advanced, NameRA, DateRA, Prev, PrevDate", AllowReference = true), AcceptableValues("Last", "LastDate", "Change", "Outlook", "Advanced", "NameRA", "DateRA", "Prev", "PrevDate", "*"), DefaultValue(new[] { "Last", "LastDate", "Change", "Outlook", "NameRA", "DateRA" })] object fields
            , [ExcelArgument(Name = "Lang", Description = "(необязательный) Язык надписей (применяется к кратким и полным наименованиям, а также примечаниям): 0-русский, 1-английский"), DefaultValue(Language.Russian)] object lang
            , [ExcelArgument(Name = "ShowCompanyName", Description = "(необязательный) Показ имени компании (0-не выводить, 1-(умолчание) краткое BridaZo, 2-полное BridaZo, 3-краткое СПАРК, 4-полное СПАРК, 5-краткое НРД, 6-полное НРД.", AllowReference = true), DefaultValue(ShowCompanyName.ShortBridaZo)] object showCompanyName
            , [ExcelArgument(Name = "ShowTitleFields", Description = "(необязательный) Заголовки полей: 0-не показывать, 1-код, 2-краткое (по умолчанию)", AllowReference = true), AcceptableValues(CaptionShowMode.Hide, CaptionShowMode.Show, CaptionShowMode.Name), DefaultValue(CaptionShowMode.Name)] object showTitleFields
            , [ExcelArgument(Name = "ShowTitleRatings", Description = "(необязательный) Заголовки рейтингов: 0-код, 1-краткое, 2-полное (по умолчанию), 3-официальное", AllowReference = true), DefaultValue(ShowTitleRatingsEnum.RatingFullName)] object showTitleRatings
            , [ExcelArgument(Name = "ShowNotes", Description = "(необязательный) Примечания: 0-не показывать (по умолчанию), 1-поля и рейтинги, 2-только поля, 3-только рейтинги", AllowReference = true), DefaultValue(ShowNotesEnum.NotDisplay)] object showNotes
            , [ExcelArgument(Name = "GroupAndSort", Description = "(необязательный) Показ групп рейтингов - строка: A-агентство, T-срок, S-шкала", AllowReference = true), DefaultValue(null)] object groupAndSort
            , [ExcelArgument(Name = "AutoClean", Description = "(необязательный) Количество колонок, которые будут автоматически очищаться перед выводом данных", AllowReference = true), DefaultValue(null)] object autoClean
            , [ExcelArgument(Name = "NotDisplayHeader", Description = "(необязательный) Не отображать заголовок: 0-отображать (по умолчанию), 1-не отображать", AllowReference = true), DefaultValue(null)] object notDisplayHeader)
        {
            MarkFunctionAsNonVolatile();
            // The current method is passed together with every argument in declaration order. If
            // validation fails, its error value goes back to the cell and no request is built.
            var callInfo = PrepareCall(MethodBase.GetCurrentMethod(), codes, date, companyRatings, fields, lang, showCompanyName, showTitleFields, showTitleRatings, showNotes, groupAndSort, autoClean, notDisplayHeader);
            if(callInfo.HasError)
            {
                return callInfo.Error;
            }
            var request = CreateRequest(callInfo);
            // The request is built before `ReturnCall`, but the table is only produced when
            // `ReturnCall` invokes the lambda.
            return ReturnCall(callInfo, request, () => GetMultiCompanyRatings(request));
        }

        private CompanyRatingsTableRequest CreateRequest(CallInfo callInfo)
        {
            // The parsed request is used even when `TryCreateRequest` reports failure. That is why
            // the field handling below is null-safe and why codes are parsed only on success.
            var tryParse = BaseParamsParser.TryCreateRequest<CompanyRatingsTableRequest>(callInfo, out var request, true, true);
            request.Fields = request.Fields?.Where(f => !f.IsNone()).ToArray();
            // A "*" anywhere in the list replaces the whole list. For example, "Last,*" becomes
            // every field in `CompanyRatingsDictionaries.AllFields`.
            if(request.Fields?.Any() == true && request.Fields.Contains("*"))
            {
                request.Fields = CompanyRatingsDictionaries.AllFields;
            }
            // A null `AutoClean` compares as not greater than zero, so nothing is cleared. The
            // clearing runs here, before any data is fetched, so it happens even if table building
            // later returns an error.
            if(request.AutoClean > 0)
            {
                request.ClearUsedRange(Factory, request.AutoClean.Value, 0);
            }
            if(tryParse)
            {
                // Codes are taken from the raw call value of the "codes" argument, which can carry
                // an id and optionally its type per cell.
                request.Codes = BaseParamsParser.ParseTypedIds(callInfo.Arguments["codes"].CallValue);
            }
            return request;
        }

        /// <summary>
        /// Таблица рейтингов компаний: строка на компанию, начиная с ячейки формулы (имя компании -
        /// в первом столбце, если выводится), по блоку выбранных полей на каждый рейтинг. Над ней
        /// заголовки полей, заголовки рейтингов и группы рейтингов.
        /// </summary>
        private object GetMultiCompanyRatings(CompanyRatingsTableRequest request)
        {
            // Stops before any provider call when no company codes were parsed.
            if (!request.Codes.HasAny())
            {
                return GenericError(request.CallInfo, "Не указано ни одной компании");
            }

            // Blocks on the async provider call. Running it through `Task.Run` keeps its
            // continuations off the calling Excel thread. A failure surfaces from `Result` as an
            // `AggregateException`.
            var allRatings = Task.Run(() => _ratingComProvider.GetRatingsAsync(RatingObjType.Companies, false)).Result.ToList();
            // Each distinct requested name maps to the matching rating, or to null when nothing in
            // the provider list matches.
            var ratingMap = GetRatingNameToRealRatingMap(request, allRatings);
            var unknownRatings = ratingMap.Where(kv => kv.Value == null).Select(kv => kv.Key).ToList();
            // All unresolved names are reported together in one argument error, so no partial
            // table is written.
            if (unknownRatings.Any())
            {
                return InvalidArgumentError(request.CallInfo, "Ratings", unknownRatings, new[] { "(См. классификатор рейтингов)" });
            }

            // The returned list gives the left-to-right column order of the rating blocks.
            // `levelToGroupsAndCounters` holds one list per grouping level for the group header
            // rows.
            var ratings = GroupAndSortRatings(request, ratingMap.Values.ToList(), out var levelToGroupsAndCounters);
            // The same name code selects the name column in the provider query and the property
            // read from the companies cache below.
            var companyNameCode = request.ShowCompanyName.GetCompanyNameCode(request.Lang);
            // Only rows for the resolved ratings are requested, filtered by their code names.
            var rows = Task.Run(() => _ratingComProvider.GetCompanyRatingsTableAsync(request.Codes, request.Date,
                RatingsProvider.FilterForRatings(ratings.Select(r => r.code_name).ToArray()), companyNameCode)).Result.ToList();

            // Для каждой компании - строка: имя (если выводится), затем значения полей по каждому
            // рейтингу; отсутствующий у компании рейтинг даёт пустой блок.
            var showName = request.ShowCompanyName != ShowCompanyName.Skip;
            var colShift = showName ? 1 : 0;
            var data = request.Codes.Select(code =>
            {
                // Provider rows are matched back to each requested code through `RequestedCode`.
                // As a result, rows follow the order of `request.Codes`, one row per code.
                var companyRows = rows.Where(r => r.RequestedCode.EqualsInvariant(code.Id)).ToList();
                // The first usable name from the provider rows wins. Otherwise the cache is
                // consulted, and otherwise the raw code id is shown. A cache hit whose property is
                // null leaves the name null.
                var name = companyRows.Select(r => r.company_name).FirstOrDefault(n => n.Is())
                           ?? (_companiesCache.TryFindItem(code, out var company) ? company.Item.GetPropertyValue(companyNameCode)?.ToString() : code.Id);
                var values = ratings.SelectMany(rating =>
                {
                    var row = companyRows.FirstOrDefault(r => r.id_rating == rating.id);
                    // When the company has no row for this rating, a placeholder that holds only
                    // the rating id and company name stands in. Its requested fields then read as
                    // empty.
                    var wsRow = row == null
                        ? NewCompanyRatingsTableFieldsWS((short?)rating.id, name)
                        : (CompanyRatingsTableFieldsWS)row.CopyTo<CompanyRatingsTableFieldsEx>(new CompanyRatingsTableFieldsWS());
                    // Values are read by property name in the order of `request.Fields`. This
                    // keeps each rating block aligned with the field title row.
                    return request.Fields.Select(f => wsRow.GetPropertyValue(f));
                });
                return showName ? new object[] { name }.Concat(values) : values;
            }).ToArray2D(colShift + ratings.Count * request.Fields.Length);

            // The data area is anchored at the caller's top-left cell. For example, a caller at
            // row 10, column 2 with a 5 × 7 grid covers rows 10–14 and columns 2–8.
            var dataRange = new ExcelReference(request.Caller.RowFirst, request.Caller.RowFirst + data.GetLength(0) - 1,
                request.Caller.ColumnFirst, request.Caller.ColumnFirst + data.GetLength(1) - 1, request.Caller.SheetId);
            var merges = new List<MergeCellsRequest>();
            if (!request.NotDisplayHeader)
            {
                var showFieldNotes = request.ShowNotes is ShowNotesEnum.ShowForFieldsAndRatings or ShowNotesEnum.ShowForFieldsOnly;
                var showRatingNotes = request.ShowNotes is ShowNotesEnum.ShowForFieldsAndRatings or ShowNotesEnum.ShowForRatingsOnly;
                // Rating titles go one row above the caller when field titles are hidden, and two
                // rows above otherwise. The row just above the caller holds the field titles.
                var ratingsRow = request.Caller.RowFirst + (request.ShowTitleFields == CaptionShowMode.Hide ? -1 : -2);
                // Group rows stack above the rating title row, one per level, so that row must
                // leave room for them. For example, a caller at zero-based row 2 with field titles
                // puts ratings at row 0, and one group level then does not fit.
                if (ratingsRow < levelToGroupsAndCounters.Count)
                {
                    return GenericError(request.CallInfo, "Нет места для вывода заголовков");
                }

                merges.AddRange(CreateGroupAndSortHeaderData(request, levelToGroupsAndCounters));
                // Заголовок рейтинга объединяет ячейки всех его полей.
                merges.AddRange(ratings.Select((rating, i) =>
                {
                    // Each rating's title spans its block of fields. For example, with
                    // `ColumnFirst` 2, a name column and 3 fields, rating index 1 covers columns
                    // 6–8.
                    var colFirst = request.Caller.ColumnFirst + colShift + i * request.Fields.Length;
                    return new MergeCellsRequest(ratingsRow, ratingsRow, colFirst, colFirst + request.Fields.Length - 1, request.Caller.SheetId)
                    {
                        HorizontalAlignment = XlHAlign.xlHAlignCenter,
                        Value = GetRatingTitle(rating),
                        Comment = showRatingNotes ? $"{rating.code_name}\n{rating.agency_eng}\n{rating.RTerm}\n{rating.scale_type_name}" : null
                    };
                }));
                if (request.ShowTitleFields != CaptionShowMode.Hide)
                {
                    var fieldMap = ExcelTableReader.GetNameToCaptionMap<ICompanyRatingsTableFieldsWS>();
                    // Code mode shows the raw field name. Russian uses the caption from the field
                    // map. Any other language uses the English name from `CodeToEngName`.
                    string FieldTitle(string f) => request.ShowTitleFields == CaptionShowMode.Code ? f : request.Lang == Language.Russian ? fieldMap[f].Name : CodeToEngName(f);
                    // Field notes are built once and repeated for every rating block, matching how
                    // the titles repeat.
                    var fieldNotes = CreateFieldCommentsData(request).ToList();
                    var titles = ratings.SelectMany(_ => request.Fields.Select(FieldTitle));
                    var notes = ratings.SelectMany(_ => fieldNotes);
                    // The name column gets its own title but no note, so titles and notes stay the
                    // same length for the `Zip`.
                    if (showName)
                    {
                        titles = PrependItem(titles, FieldTitle(nameof(ICompanyRatingsTableFieldsWS.Name)));
                        notes = PrependItem(notes, null);
                    }
                    // Each field title is a single-cell merge on the row just above the caller, at
                    // column `ColumnFirst` plus its position. The name title therefore sits over
                    // the caller's column.
                    merges.AddRange(titles.Zip(notes, (title, note) => (title, note)).Select((t, i) => new MergeCellsRequest(request.Caller.RowFirst - 1, request.Caller.RowFirst - 1,
                        request.Caller.ColumnFirst + i, request.Caller.ColumnFirst + i, request.Caller.SheetId)
                    {
                        HorizontalAlignment = XlHAlign.xlHAlignCenter,
                        Value = t.title,
                        Comment = showFieldNotes ? t.note : null
                    }));
                }
            }

            // The start cell of each header merge and the whole data range are checked together.
            // On an intersection, nothing is written.
            if (request.IntersectsWith(merges.Select(m => m.StartCell).Append(dataRange)))
            {
                return IntersectionError(request.CallInfo);
            }

            // Значения и заголовки пишутся одним макросом; в ячейке формулы - первое значение.
            new List<IExcelOperation> { Factory.ArrayToRangeOperation(dataRange, data, true), Factory.MergeOperation(merges) }.PerformOperationsAsMacro();
            // The calling cell shows the first grid value. An empty grid or a null first value
            // shows an empty string.
            return data.Length == 0 ? "" : data[0, 0] ?? "";

            // Looks up the title property for the chosen mode, with "rus" or "eng" appended where
            // the mode is language-specific. The code mode, or a missing property value, falls
            // back to `code_name`.
            string GetRatingTitle(ListRatingsFieldsEx rating)
            {
                var lang = request.Lang == Language.Russian ? "rus" : "eng";
                var title = request.ShowTitleRatings switch
                {
                    ShowTitleRatingsEnum.RatingShortName => rating.GetPropertyValue("shortname_" + lang),
                    ShowTitleRatingsEnum.RatingFullName => rating.GetPropertyValue("fullname_" + lang),
                    ShowTitleRatingsEnum.RatingOficialName => rating.GetPropertyValue("official_name"),
                    _ => null
                };
                return title?.ToString() ?? rating.code_name;
            }
        }

        /// <summary>
        /// Produces the group label merges, one row per grouping level, with level 0 topmost. Each
        /// group spans the field columns of all ratings it contains. Column positions are measured
        /// from the first rating column, after the optional name column.
        /// </summary>
        private static List<MergeCellsRequest> CreateGroupAndSortHeaderData(CompanyRatingsTableRequest request, List<List<KeyValuePair<string, int>>> levelToGroupsAndCounters)
        {
            var mergeRequests = new List<MergeCellsRequest>();
            if (levelToGroupsAndCounters.Count <= 0)
                return mergeRequests;

            var tableRatingFields = request.Fields.ToList();
            var colShift = request.ShowCompanyName == ShowCompanyName.Skip ? 0 : 1;
            var rowShift = request.ShowTitleFields == CaptionShowMode.Hide ? -1 : -2;

            for (var levelIndex = 0; levelIndex < levelToGroupsAndCounters.Count; levelIndex++)
            {
                var groups = levelToGroupsAndCounters[levelIndex];
                // The column offset restarts at every level, because each level's groups together
                // cover the same rating columns.
                var columnGroupIndex = 0;
                groups.ForEach(group =>
                {
                    var previousGroupIndex = columnGroupIndex;

                    // A group of n ratings covers n × the field count in columns. For example,
                    // with 2 fields, groups (X, 2) and (Y, 1) cover columns 0–3 and 4–5.
                    columnGroupIndex += tableRatingFields.Count * group.Value;
                    var currentGroupLength = columnGroupIndex - previousGroupIndex;
                    // Groups only one column wide get no merge and no label. This happens with a
                    // single field and a single-rating group.
                    if (currentGroupLength > 1)
                    {
                        // For example, with `RowFirst` 5, two levels and field titles shown, level
                        // 0 goes to row 1 and level 1 to row 2. Rating titles then go to row 3 and
                        // field titles to row 4.
                        var row = request.Caller.RowFirst + levelIndex - levelToGroupsAndCounters.Count + rowShift;
                        var colFirst = previousGroupIndex + request.Caller.ColumnFirst + colShift;
                        var colLast = columnGroupIndex - 1 + request.Caller.ColumnFirst + colShift;
                        var mergeRequest = new MergeCellsRequest(row, row, colFirst, colLast, request.Caller.SheetId) { HorizontalAlignment = XlHAlign.xlHAlignCenter, Value = group.Key };
                        mergeRequests.Add(mergeRequest);
                    }
                });
            }
            return mergeRequests;
        }

        /// <summary>
        /// Builds one note per requested field: the field code, its localized name, and the full
        /// name of the rating action field that `UiFieldToTableField` links to it. When no action
        /// field matches, the last line is empty.
        /// </summary>
        private IEnumerable<string> CreateFieldCommentsData(CompanyRatingsTableRequest request)
        {
            var actionList = _resourceFieldsProvider.GetFields<RatingActionField>();
            var fieldMap = ExcelTableReader.GetNameToCaptionMap<ICompanyRatingsTableFieldsWS>();
            return request.Fields.Select(f =>
            {
                var fielddesc = request.Lang == Language.Russian ? fieldMap[f].Name : CodeToEngName(f);
                var actionField = actionList.FirstOrDefault(actionField => actionField.Code == CompanyRatingsDictionaries.UiFieldToTableField[f]);
                var actionFieldDesc = request.Lang == Language.Russian ? actionField?.FullNameRus : actionField?.FullNameEng;
                return $"{f}\n{fielddesc}\n{actionFieldDesc}";
            });
        }

        /// <summary>
        /// Only three codes get a different English label; all others are shown as they are.
        /// </summary>
        private static string CodeToEngName(string code)
        {
            return code switch
            {
                "Last" => "LastR",
                "Prev" => "PrevR",
                "NameRA" => "NameRAction",
                _ => code
            };
        }

        /// <summary>
        /// Only the first requested rating is checked for "*". If it is "*", every distinct code
        /// name in the provider list is used. `Distinct` keeps the dictionary keys unique.
        /// </summary>
        private static Dictionary<string, ListRatingsFieldsEx> GetRatingNameToRealRatingMap(CompanyRatingsTableRequest request, IEnumerable<ListRatingsFieldsEx> allRatings) =>
            (request.CompanyRatings.FirstOrDefault() == "*" ? allRatings.Select(r => r.code_name).Distinct() : request.CompanyRatings.Distinct()).ToDictionary(rating => rating,
                rating =>
                {
                    // A name that parses as an integer is looked up by rating id, so "12" matches
                    // id 12. Any other name is matched exactly against `code_name`.
                    if (!BaseParamsParser.TryParse<int>(rating, out var hid))
                    {
                        return allRatings.FirstOrDefault(r => r.code_name == rating);
                    }

                    return allRatings.FirstOrDefault(r => r.id == hid);
                });

        /// <summary>
        /// Applies the grouping commands level by level. Level 0 groups all ratings as one "root"
        /// group. Each later level regroups the ratings inside every group of the previous level,
        /// so earlier groupings stay contiguous. Without commands, the input order is returned and
        /// no levels are recorded.
        /// </summary>
        private List<ListRatingsFieldsEx> GroupAndSortRatings(CompanyRatingsTableRequest request, List<ListRatingsFieldsEx> orderedRatingsToDisplay, out List<List<KeyValuePair<string, int>>> levelToGroupsAndCounters)
        {
            levelToGroupsAndCounters = new List<List<KeyValuePair<string, int>>>();
            var groupAndSortList = PrepareGroupAndSortCommands(request);
            if (!groupAndSortList.HasAny())
            {
                return orderedRatingsToDisplay;
            }

            var groupedRatings = orderedRatingsToDisplay;
            for (var levelIndex = 0; levelIndex < groupAndSortList.Count; levelIndex++)
            {
                var groupsAndCounters = new List<KeyValuePair<string, int>>();

                // The count is zero only on the first pass, which is the same as `levelIndex`
                // being 0.
                if (levelToGroupsAndCounters.Count == 0)
                {
                    groupsAndCounters.Add(new KeyValuePair<string, int>("root", orderedRatingsToDisplay.Count));
                }
                else
                {
                    groupsAndCounters = levelToGroupsAndCounters[levelIndex - 1];
                }

                var levelGroups = new List<ListRatingsFieldsEx>();

                var newGroupsAndCounters = new List<KeyValuePair<string, int>>();

                // The ratings from the previous level are consumed in chunks, one per previous
                // group. For example, groups (X, 3) and (Y, 2) regroup the first 3 ratings and
                // then the next 2.
                var restRatingsQueue = groupedRatings;
                foreach (var keyValuePair in groupsAndCounters)
                {
                    var takenRatings = restRatingsQueue.Take(keyValuePair.Value).ToList();
                    restRatingsQueue = restRatingsQueue.Skip(keyValuePair.Value).ToList();
                    var currentGroupData = groupAndSortList[levelIndex];
                    var (newGroupedRatings, groups) = GroupByCommand(currentGroupData, takenRatings);
                    levelGroups.AddRange(newGroupedRatings);
                    newGroupsAndCounters.AddRange(groups);
                }

                // Each level's list holds, in column order, every group key with its rating count.
                // The header rows are drawn from these lists.
                levelToGroupsAndCounters.Add(newGroupsAndCounters);
                groupedRatings = levelGroups;
            }

            return groupedRatings;
        }

        /// <summary>
        /// Groups the ratings by the command's key and orders the groups. Rating order within a
        /// group follows the input, because `GroupBy` keeps first-occurrence order. Returns the
        /// flattened ratings together with each group's key and size.
        /// </summary>
        private static (IEnumerable<ListRatingsFieldsEx> newGroupedRatings, IEnumerable<KeyValuePair<string, int>> newGroupsAndCounters) GroupByCommand(GroupAndSortCommand cmd, List<ListRatingsFieldsEx> orderedRatings)
        {
            var groupedData = GetGroups();
            var orderList = GetOrderList();
            var descending = cmd.SortOrder == SortOrder.Descending;
            // Every known grouping has an order list, so the null branches apply only to an
            // unknown grouping, where there are no groups. An Unordered command sorts the same way
            // as Ascending.
            var orderedGroups = (orderList, descending) switch
            {
                (null, true) => groupedData.OrderByDescending(group => group.Key),
                (null, false) => groupedData.OrderBy(group => group.Key),
                (not null, true) => groupedData.OrderByDescending(group => GetOrderOfItem(group.Key)),
                (not null, false) => groupedData.OrderBy(group => GetOrderOfItem(group.Key)),
            };
            return (orderedGroups.SelectMany(group => group.Select(rating => rating)), orderedGroups.Select(group => new KeyValuePair<string, int>(group.Key, group.Select(rating => rating).Count())));

            IEnumerable<IGrouping<string, ListRatingsFieldsEx>> GetGroups()
            {
                return cmd.GroupAction switch
                {
                    GroupEnum.AgencyGroup => orderedRatings.GroupBy(rating => rating.agency_eng),
                    GroupEnum.TermGroup => orderedRatings.GroupBy(rating => rating.term_type_name),
                    GroupEnum.ScaleGroup => orderedRatings.GroupBy(rating => rating.scale_type_name),
                    _ => new List<IGrouping<string, ListRatingsFieldsEx>>()
                };
            }

            List<string> GetOrderList()
            {
                return cmd.GroupAction switch
                {
                    GroupEnum.AgencyGroup => CompanyRatingsDictionaries.AgenciesOrder,
                    GroupEnum.ScaleGroup => CompanyRatingsDictionaries.ScaleOrder,
                    GroupEnum.TermGroup => CompanyRatingsDictionaries.TermsOrder,
                    _ => null,
                };
            }

            // Keys in the order list rank by their position. Any other key ranks 500, which places
            // it after listed keys in ascending order and before them in descending order. Because
            // `OrderBy` is stable, unlisted keys keep their first-seen order.
            int GetOrderOfItem(string agency)
            {
                var orderIndex = orderList.FindIndex(item => item == agency);
                const int maxCounter = 500;
                if (orderIndex != -1)
                {
                    return orderIndex;
                }

                return maxCounter;
            }
        }

        /// <summary>
        /// Parses strings such as "A1T2S". Each letter (A, T, S) adds a grouping level in order. A
        /// following 1 or 2 sorts that level ascending or descending, and no digit leaves it
        /// Unordered. An empty or null string means no grouping.
        /// </summary>
        private List<GroupAndSortCommand> PrepareGroupAndSortCommands(CompanyRatingsTableRequest request)
        {
            GroupEnum? GetGroupAction(char symbol)
            {
                return symbol switch
                {
                    'A' => GroupEnum.AgencyGroup,
                    'T' => GroupEnum.TermGroup,
                    'S' => GroupEnum.ScaleGroup,
                    _ => null,
                };
            }

            var warning = false;
            var groupAndSort = request.GroupAndSort;
            // Transition table indexed by state and by whether the symbol is a digit (column 1) or
            // a letter (column 0). From state 0 (start), a letter goes to 1. In state 1, a letter
            // stays at 1 and a digit goes to 2. In state 2, only a letter is allowed. Entries of
            // -1 reject, so a leading digit or two digits in a row stop parsing.
            var table = new[,] { { 1, -1 }, { 1, 2 }, { 1, -1 } };
            var commandList = new List<GroupAndSortCommand>();
            if (string.IsNullOrEmpty(groupAndSort))
            {
                return commandList;
            }
            var currentGroup = GroupEnum.AgencyGroup;
            var currentOrder = SortOrder.Unordered;
            string err = null;
            int i = 0, state = 0;
            for (i = 0; i < groupAndSort.Length; i++)
            {
                char symbol = groupAndSort[i];
                if (char.IsDigit(symbol))
                {
                    // Only 1 and 2 are valid sort digits. Any other digit stops parsing at this
                    // position.
                    int iDigit = (int)char.GetNumericValue(symbol);
                    if (iDigit == 1 || iDigit == 2)
                    {
                        currentOrder = iDigit == 1 ? SortOrder.Ascending : SortOrder.Descending;
                    }
                    else
                    {
                        warning = true;
                        break;
                    }
                }
                else
                {
                    var updatedGroup = GetGroupAction(symbol);
                    if (updatedGroup != null)
                    {
                        // A letter seen after an earlier letter commits the earlier letter's
                        // command with any digit read since. The pending order is then reset.
                        if (state > 0)
                        {
                            var newCommand = new GroupAndSortCommand { GroupAction = currentGroup, SortOrder = currentOrder };
                            if (commandList.Any(command => command.GroupAction == newCommand.GroupAction))
                            {
                                warning = true;
                                err = $"Аргумент 'GroupAndSort' имеет неправильный формат - дублируется группировка: '{symbol}'.";
                                break;
                            }
                            else
                                commandList.Add(newCommand);
                            currentOrder = SortOrder.Unordered;
                        }
                        currentGroup = updatedGroup.Value;
                    }
                    else
                    {
                        // Any symbol that is not a digit or one of A, T, S stops parsing,
                        // including lowercase letters and spaces.
                        warning = true;
                        break;
                    }
                }
                int digit = char.IsDigit(symbol) ? 1 : 0;
                if (table[state, digit] == -1)
                {
                    warning = true;
                    break;
                }
                else
                {
                    state = table[state, digit];
                }
            }
            // The last pending command is committed only when the whole string was read without a
            // stop.
            if (!warning && i == groupAndSort.Length)
            {
                var newCommand = new GroupAndSortCommand { GroupAction = currentGroup, SortOrder = currentOrder };
                if (commandList.Any(command => command.GroupAction == newCommand.GroupAction))
                {
                    warning = true;
                    err = $"Аргумент 'GroupAndSort' имеет неправильный формат - дублируется группировка.";
                }
                else
                    commandList.Add(newCommand);
            }
            if (warning)
            {
                // `err` is null only for stops inside the loop, where i is still within the
                // string. For example, "A3T" gives up "A", marker '3' and down "T".
                if (err == null)
                {
                    string up = groupAndSort.Substring(0, i);
                    string down = groupAndSort.Substring(i).Substring(1);
                    err = $"Аргумент 'GroupAndSort' имеет неправильный формат: '{up}'-->{groupAndSort[i]}<--'{down}'";
                }
                // The `GenericError` result is not used here. Whatever commands were gathered
                // before the stop are returned.
                GenericError(request.CallInfo, err);
            }
            return commandList;
        }

        private static CompanyRatingsTableFieldsWS NewCompanyRatingsTableFieldsWS(short? ratingId, string compName = null) => new CompanyRatingsTableFieldsWS { id_rating = ratingId, company_name = compName };

        /// <summary>
        /// Returns a new sequence with the item placed before the others.
        /// </summary>
        private static IEnumerable<string> PrependItem(IEnumerable<string> items, string item) => new List<string> { item }.Concat(items);

        /// <summary>
        /// One grouping level: which key to group by and how to order the groups.
        /// </summary>
        private class GroupAndSortCommand
        {
            public GroupEnum? GroupAction { get; set; }
            public SortOrder SortOrder { get; set; }
        }
        private enum GroupEnum
        {
            AgencyGroup,
            TermGroup,
            ScaleGroup
        }
        /// <summary>
        /// Declaration order gives the numbers 0–3 that the ShowNotes argument description lists.
        /// </summary>
        private enum ShowNotesEnum
        {
            NotDisplay,
            ShowForFieldsAndRatings,
            ShowForFieldsOnly,
            ShowForRatingsOnly
        }
        /// <summary>
        /// Declaration order gives the numbers 0–3 that the ShowTitleRatings argument description
        /// lists.
        /// </summary>
        private enum ShowTitleRatingsEnum
        {
            RatingCode,
            RatingShortName,
            RatingFullName,
            RatingOficialName
        }
        private enum SortOrder
        {
            Unordered,
            Ascending,
            Descending
        }

        /// <summary>
        /// Property names line up with the worksheet function's parameter names. `Codes` is filled
        /// separately in `CreateRequest` from the raw argument value.
        /// </summary>
        class CompanyRatingsTableRequest : ExcelInvokeParams
        {
            public TypedId[] Codes { get; set; } = default;
            public DateTime Date { get; set; }
            public string[] CompanyRatings { get; set; }
            public string[] Fields { get; set; }
            public Language Lang { get; set; }
            public ShowCompanyName ShowCompanyName { get; set; }
            public CaptionShowMode ShowTitleFields { get; set; }
            public ShowTitleRatingsEnum ShowTitleRatings { get; set; }
            public ShowNotesEnum ShowNotes { get; set; }
            public string GroupAndSort { get; set; }
            /// <summary>
            /// Null means no columns are cleared before output.
            /// </summary>
            public int? AutoClean { get; set; }
            public bool NotDisplayHeader { get; set; }
        }
    }
}
