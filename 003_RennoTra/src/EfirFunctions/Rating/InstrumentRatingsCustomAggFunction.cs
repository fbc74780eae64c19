/*
 * Excel macro-type function that writes a table of aggregated ratings for a list of instruments
 * and, by role, for the organisations linked to each issue. The arguments are parsed into an
 * InstrumentRatingsCustomAggRequest, empty field lists default to every known field, and the area
 * under the formula is cleaned before validation errors are returned. The "F" role is turned into
 * a flag. The rating provider is then called in three steps: aggregate by role, extend the
 * results, and apply the final aggregation. Known exceptions are mapped to argument names. The
 * result is laid out as a table, the area is cleaned again at its real size, and formats and rows
 * are written as one macro.
 */
using Common;
using Common.TableExtensions;
using Efir.DataHub.Models.Models.Rating;
using Efir.DataHub.Models.Requests.V2.Rating;
using RennoTra.Models;
using RennoTra.Models.Ratings;
using RennoTra.Operations;
using RennoTra.Providers;
using ExcelDna.Integration;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace RennoTra.EfirFunctions.Rating
{
    internal class InstrumentRatingsCustomAggFunction : BaseTableFunction
    {
        /// <summary>
        /// Supplies the rating aggregation steps that run in sequence inside the async call.
        /// </summary>
        private readonly IRatingComProvider _ratingComProvider;
        /// <summary>
        /// Provides the list of known field codes with their captions and formats for the result
        /// table.
        /// </summary>
        private readonly IUniversalFieldsProvider _fieldsProvider;

        public InstrumentRatingsCustomAggFunction(FunctionRequirements requirements, IRatingComProvider ratingComProvider,
            IUniversalFieldsProvider fieldsProvider, IOperationsFactory factory) : base(requirements, factory)
        {
            _ratingComProvider = ratingComProvider;
            _fieldsProvider = fieldsProvider;
        }

        [ExcelFunction(Description = "Возвращает таблицу с агрегированными рейтингами по заданным инструментам. Позволяет получить срез рейтингов инструментов и связанных по указанным ролям организаторов выпуска на дату.", Category = "EFIR Functions", IsVolatile = false, IsMacroType = true)]
        public object InstrumentRatingsCustomAgg(
            [RennoTraArgument(Name = "Instrument TypedIds", Description = "Коды инструментов", AllowReference = true)] object instrumentTypedIds,
            [RennoTraArgument(Name = "Date", Description = "Дата, на которую получаются рейтинги. По умолчанию текущая", AllowReference = true, Default = null)] object date,
            [RennoTraArgument(Name = "Role Codes", Description = "Коды ролей (F - fintool, I - issuer, G - guarantor, O - offeror, B - borrower). По умолчанию F", AllowReference = true, Default = "F")] object roleCodes,
            [RennoTraArgument(Name = "Guarantor Filter", Description = "Условие отбора гарантов/поручителей. Допустимые значения: None или 0 - Без фильтра (по умолчанию); Solvency или 1 - для СК и НПФ, если гарант/поручитель - государство, то покрытие не меньше номинала, иначе полное покрытие; FullCoverage или 2 - Полное покрытие номинала и купонных выплат независимо от типа организации гаранта/поручителя; FaceValueGuarantee или 3 - Покрытие номинала независимо от типа организации гаранта/поручителя; AnyGuarantee или 4 - любое покрытие > 0", AllowReference = true, Default = GuarantorFilter.None)] object guarantorFilter,
            [RennoTraArgument(Name = "Rating Codes", Description = "Коды рейтингов (по умолчанию все рейтинги RU и BIG3). Игнорируется, если указан Rating List Id", AllowReference = true, Default = null)] object ratingCodes,
            [RennoTraArgument(Name = "Rating List", Description = "Id или имя списка рейтингов для агреграции (см. RatingComApi.GetAggregationLists). Если не указан, используется список Стандартный (1). Отменяет использование аргумента ratingCodes, в случае, если указан не Стандартный (1)", AllowReference = true, Default = null)] object ratingList,
            [RennoTraArgument(Name = "Scale Code", Description = "Идентификатор соотношения шкал (по умолчанию 3 - Банки). Допустимые значения см. RatingComApi.GetScaleRatios. В случае если дата >= 29.04.2022, агрегация производится по группе BIG3_S или по RU_S", AllowReference = true, Default = AggregationScaleId.Banks)] object scaleCode,
            [RennoTraArgument(Name = "Using Type", Description = "Вариант использования иностранных и российских рейтингов. Допустимые значения: Best, Jurisdiction, Rus, Big3. По умолчанию Best", AllowReference = true, Default = UsingTypePriority.Best)] object usingType,
            [RennoTraArgument(Name = "Agg Type", Description = "Тип агрегации. Допустимые значения: Max, Max2, Max2B, Max2R, Max2BG, Min. По умолчанию Max", AllowReference = true, Default = AggTypeMany.Max)] object aggType,
            [RennoTraArgument(Name = "Final Agg", Description = "Финальная агрегация. ИСТИНА - наилучшая оценка по направлению aggType (MAX или MIN) между оценкой инструмента и оценкой по ролям организаций (по умолчанию). ЛОЖЬ - приоритет рейтинговой оценки инструмента, если она не на нулевом уровне, иначе лучшая оценка по ролям организаций", AllowReference = true, Default = true)] object finalAgg,
            [RennoTraArgument(Name = "At Least Two RA", Description = "Наличие оценок не менее, чем от 2-х КРА. По умолчанию ЛОЖЬ", AllowReference = true, Default = false)] object atLeastTwoRA,
            [RennoTraArgument(Name = "Priority RA", Description = "Приоритетное рейтинговое агентство. Допустимые значения: Akra, Raex, Ncr, Nra, Mds, Sp, Fch, Amb", AllowReference = true, Default = null)] object priorityRa,
            [RennoTraArgument(Name = "Depth In Months", Description = "Предельная глубина актуальности рейтинга в месяцах (за пределами этой величины рейтинг агентства не учитывается). Может принимать значения от 0 до 12. По умолчанию 0 - не учитывается", AllowReference = true, Default = 0)] object depthInMonths,
            [RennoTraArgument(Name = "Freezing Type", Description = "Использовать заморозку рейтингов (Empty - не использовать, 0 или RussianObjects - заморозка рейтингов BIG3 на 01.02.2022 для российских объектов рейтинга, 1 или AllObjects - заморозка рейтингов BIG3 на 01.02.2022 для всех объектов рейтинга). По умолчанию Empty", AllowReference = true, Default = null)] object freezingType,
            [RennoTraArgument(Name = "Use Expected Ratings", Description = "Учитывать ожидаемые рейтинги. По умолчанию ЛОЖЬ", AllowReference = true, Default = false)] object useExpectedRatings,
            [RennoTraArgument(Name = "Fields", Description = "Список полей - строка или диапазон ячеек. По умолчанию выводятся все поля", AllowReference = true, Default = null)] object fields,
            [RennoTraArgument(AllowReference = true, Name = "Show Header", Description = "Отображать заголовки полей. 0 или None - не отображать, 1 или Codes - отображать коды полей, 2 или Captions - отображать описания полей (по умолчанию)", Default = ShowHeader.Captions)] object showHeader,
            [RennoTraArgument(Name = "Auto Clean", Description = "Автоматическое очищение диапазона под функцией. 0 или None - не очищать; 1 или Table - очищать диапазон, необходимый для таблицы (по умолчанию); 2 или UsedRange - очищать диапазон, использованный функцией (отображается при нажатии ctrl+A); 3 или Full - очищать использованный диапазон и все ячейки ниже и правее таблицы", Default = AutoClean.Table)] object autoClean)
        {
            // The argument order here must match the parameter order of the method, since the
            // current method's metadata is used to bind them.
            var preparedCall = PrepareCall(MethodBase.GetCurrentMethod(),
                instrumentTypedIds, date, roleCodes, guarantorFilter, ratingCodes, ratingList, scaleCode, usingType, aggType,
                finalAgg, atLeastTwoRA, priorityRa, depthInMonths, freezingType, useExpectedRatings, fields, showHeader, autoClean);
            if (preparedCall.HasError)
            {
                return preparedCall.Error;
            }
            // The result is checked only after the first cleanup, so a table left by an earlier
            // call is cleared even when the new arguments are invalid.
            var isRequestValid = BaseParamsParser.TryCreateRequest(preparedCall, out InstrumentRatingsCustomAggRequest request, true, true);
            var allFields = _fieldsProvider.GetFields<RatingAggRoleForSecurityFields>();
            var allCodes = allFields.Select(c => c.Code).ToArray();
            // When no fields are given, every known code is used, which also sets the width used
            // for the cleanup below.
            if (!request.Fields.HasAny())
            {
                request.Fields = allCodes;
            }

            // Estimated height before any data arrives: 5 instruments with a header give 6 rows,
            // and 5 without a header give 5; a null list counts as zero.
            var instrumentsCount = request.InstrumentTypedIds?.Length ?? 0;
            var headerHeight = request.ShowHeader == ShowHeader.None ? 0 : 1;
            // A failed cleanup is reported as an intersection error rather than a parsing error.
            if (!BaseFunctionExt.CleanAuto(request, Factory, request.AutoClean, request.Fields.Length, instrumentsCount + headerHeight))
            {
                return IntersectionError(preparedCall);
            }
            if (!isRequestValid)
            {
                return ErrorReport(request);
            }
            // An empty instrument list is rejected here, after the cleanup, so there is nothing to
            // request.
            if (request.InstrumentTypedIds.HasNothing())
            {
                return GenericError(preparedCall, "Не указано ни одного инструмента");
            }
            // Any requested code not among the provider's codes is reported together with the full
            // list of allowed codes.
            var unknownFields = request.Fields.NotIn(allCodes);
            if (unknownFields.Any())
            {
                return InvalidArgumentError(preparedCall, "Fields", unknownFields, allCodes);
            }

            var getInstrRating = request.RoleCodes.ContainsInvariant("F");
            request.RoleCodes = request.RoleCodes.Except(new[] { "F", "f" }).ToArray();

            return ReturnCallAsync(preparedCall, async () =>
            {
                // Each step below replaces this sequence, so the final aggregation sees the
                // extended results.
                IEnumerable<RatingAggRoleForSecurityResultEx> ratings;
                try
                {
                    // First step: aggregate ratings per instrument and role for the requested
                    // date, list, scale and filters.
                    var aggRatings = await _ratingComProvider.GetRatingAggByRoleForSecurityAsync(request.InstrumentTypedIds, request.Date,
                        request.RatingCodes, request.PriorityRA, request.UsingType, request.AggType, request.RoleCodes, request.ScaleCode,
                        request.DepthInMonths, request.GuarantorFilter, getInstrRating, request.FreezingType, request.UseExpectedRatings,
                        request.AtLeastTwoRA, request.RatingList);
                    // Second step: enrich the aggregated rows, passing the rating codes as typed
                    // ids for the same instruments.
                    ratings = await _ratingComProvider.ExtendRatingAggByRoleForSecurityAsync(aggRatings, request.InstrumentTypedIds,
                        request.RatingCodes.ToTypedIds(null), true);
                    // Last step: combine the instrument's own rating with the role ratings
                    // according to FinalAgg and the aggregation direction.
                    ratings = _ratingComProvider.ApplyFinalAgg(ratings, request.FinalAgg, request.AggType, request.InstrumentTypedIds);
                }
                catch (Exception ex)
                {
                    // The lookup uses the exact exception type, so a type not in the map yields
                    // null and the message is shown without an argument name.
                    var argumentName = _argumentNameByException.GetValueOrDefault(ex.GetType());
                    var message = ex.Message;
                    if (ex is InvalidRoleCodesException)
                    {
                        // For bad role codes, the provider message is replaced with the list of
                        // allowed codes.
                        message = "Указаны некорректные коды ролей. Доступные значения: F - fintool, I - issuer, G - guarantor, O - offeror, B - borrower";
                    }
                    // For example, an InvalidScaleCodeException produces the text: Ошибка в
                    // аргументе "Scale Code", followed by the exception message.
                    var errorText = argumentName == null ? message : $"Ошибка в аргументе \"{argumentName}\". {message}";
                    return GenericError(preparedCall, errorText);
                }

                // Filters the known fields down to the requested codes, in the order needed for
                // the table, with their formats and captions per the header mode.
                var selected = BaseFunctionExt.GetSelectedTuple(allFields, request.Fields, request.ShowHeader);
                var table = new TableDefinition<RatingAggRoleForSecurityResultEx>(ratings)
                {
                    Fields = selected.Codes,
                    Formats = selected.Formats,
                    Captions = selected.Captions,
                    ShowHeader = request.ShowHeader,
                };
                // Now the real table size is known, so the area is cleaned again, because it may
                // differ from the earlier estimate.
                if (!BaseFunctionExt.CleanAuto(request, Factory, request.AutoClean, table.Width, table.Height))
                {
                    return IntersectionError(preparedCall);
                }
                // A table that would overlap the calling formula's range cannot be written, so an
                // error is returned instead.
                if (request.IntersectsWith(table.GetEntireRange(request.Caller)))
                {
                    return IntersectionError(preparedCall);
                }
                // Formats are applied before the rows are written. Both run together as a macro,
                // which the function's macro-type registration allows.
                new List<IExcelOperation>
                {
                    Factory.ApplyFormatsOperation(request.Caller, table),
                    Factory.RowsToTableOperation(request.Caller, table),
                }.PerformOperationsAsMacro();
                // The formula cell itself shows the table's first value, or an empty string if
                // there is none.
                return table.GetFirstValue(string.Empty);
            });
        }

        /// <summary>
        /// Maps provider exception types to the Excel argument labels shown in error messages; only
        /// these five types get an argument prefix.
        /// </summary>
        private static readonly Dictionary<Type, string> _argumentNameByException = new Dictionary<Type, string>
        {
            { typeof(InvalidRatingCodesException), "Rating Codes" },
            { typeof(InvalidDepthInMonthException), "Depth In Months" },
            { typeof(InvalidScaleCodeException), "Scale Code" },
            { typeof(InvalidAggListIdException), "Rating List" },
            { typeof(InvalidRoleCodesException), "Role Codes" },
        };

        /// <summary>
        /// Holds the parsed arguments. RoleCodes is rewritten to drop "F", and Fields is replaced
        /// with every code when empty, before the provider call.
        /// </summary>
        internal class InstrumentRatingsCustomAggRequest : ExcelInvokeParams
        {
            public TypedId[] InstrumentTypedIds { get; set; }
            public DateTime? Date { get; set; }
            public string[] RoleCodes { get; set; }
            public GuarantorFilter GuarantorFilter { get; set; }
            public string[] RatingCodes { get; set; }
            public string RatingList { get; set; }
            public int ScaleCode { get; set; }
            public UsingTypePriority UsingType { get; set; }
            public AggTypeMany AggType { get; set; }
            public bool FinalAgg { get; set; }
            public bool AtLeastTwoRA { get; set; }
            public AgencyCode? PriorityRA { get; set; }
            public int DepthInMonths { get; set; }
            public FreezingType? FreezingType { get; set; }
            public bool UseExpectedRatings { get; set; }
            public string[] Fields { get; set; }
            public ShowHeader ShowHeader { get; set; }
            public AutoClean AutoClean { get; set; }
        }
    }
}
