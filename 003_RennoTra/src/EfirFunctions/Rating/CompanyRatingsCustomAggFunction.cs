/*
 * Provides an Excel worksheet function that fetches ratings aggregated across agencies for a list
 * of companies. It returns them either as an array or as a formatted table written from the
 * calling cell. The raw arguments are parsed into a CompanyRatingsCustomAggRequest, missing fields
 * are filled with every known field, and the target range is auto-cleaned. The call is then
 * checked for header room, an empty company list, unknown field codes and unknown companies, all
 * before any remote call. The rating provider is awaited inside the ReturnCallAsync callback, and
 * three exception types are turned into argument-specific messages through a static lookup. One
 * list of field metadata supplies the allowed field codes, the default selection and the
 * per-column formats and captions.
 */
using RennoTra.Caches;
using DataHubAdapter;
using RennoTra.Models;
using RennoTra.Models.Ratings;
using RennoTra.Operations;
using RennoTra.Providers;
using Common;
using Common.TableExtensions;
using ExcelDna.Integration;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using Efir.DataHub.Models.Models.Rating;
using Efir.DataHub.Models.Requests.V2.Rating;

namespace RennoTra.EfirFunctions.Rating
{
    internal class CompanyRatingsCustomAggFunction : BaseTableFunction
    {
        private readonly IRatingComProvider _ratingComProvider;
        private readonly ICompaniesCache _companiesCache;
        private readonly IUniversalFieldsProvider _fieldsProvider;

        /// <summary>
        /// Maps exception types from the rating provider to the worksheet argument named in the
        /// error text. The lookup is keyed by the exact runtime type, so any other exception,
        /// including a subclass of these, is shown with its bare message.
        /// </summary>
        private static readonly Dictionary<Type, string> _argumentNameByException = new Dictionary<Type, string>
        {
            { typeof(InvalidRatingCodesException), "Rating Codes" },
            { typeof(InvalidDepthInMonthException), "Depth In Months" },
            { typeof(InvalidScaleCodeException), "Scale Code" },
        };

        public CompanyRatingsCustomAggFunction(FunctionRequirements requirements, IRatingComProvider ratingComProvider, ICompaniesCache companiesCache, IUniversalFieldsProvider fieldsProvider, IOperationsFactory factory) : base(requirements, factory)
        {
            _ratingComProvider = ratingComProvider;
            _companiesCache = companiesCache;
            _fieldsProvider = fieldsProvider;
        }

        [ExcelFunction(Description = "Возвращает таблицу или массив с агрегированным по всем агентствам RU и BIG3 рейтингами компаний", Category = "EFIR Functions", IsVolatile = false, IsMacroType = false)]
        public object CompanyRatingsCustomAgg(
            [RennoTraArgument(Name = "Company TypedIds", Description = "Коды компаний", AllowReference = true)] object companyTypedIds,
            [RennoTraArgument(Name = "Date", Description = "Дата, на которую получаются рейтинги. По умолчанию текущая", AllowReference = true, Default = null)] object date,
            [RennoTraArgument(Name = "AggType", Description = "Тип агрегации. Допустимые значения: Max, Max2, Max2B, Max2R, Max2BG, Min. По умолчанию Max", AllowReference = true, Default = AggTypeMany.Max)] object aggType,
            [RennoTraArgument(Name = "Using Type", Description = "Вариант использования иностранных и российских рейтингов. Допустимые значения: Best, Jurisdiction, Rus, Big3. По умолчанию Best", AllowReference = true, Default = UsingTypePriority.Best)] object usingType,
            [RennoTraArgument(Name = "Priority RA", Description = "Приоритетное рейтинговое агентство. Допустимые значения: Akra, Raex, Ncr, Nra, Mds, Sp, Fch, Amb", AllowReference = true, Default = null)] object priorityRa,
            [RennoTraArgument(Name = "Rating Codes", Description = "Коды рейтингов (по умолчанию все рейтинги RU и BIG3)", AllowReference = true, Default = null)] object ratingCodes,
            [RennoTraArgument(Name = "Scale Code", Description = "Идентификатор соотношения шкал (по умолчанию 3 - Банки). Допустимые значения см. RatingComApi.GetScaleRatios. В случае если дата >= 29.04.2022, агрегация производится по группе BIG3_S или по RU_S", AllowReference = true, Default = AggregationScaleId.Banks)] object scaleCode,
            [RennoTraArgument(Name = "Depth In Months", Description = "Предельная глубина актуальности рейтинга в месяцах (за пределами этой величины рейтинг агентства не учитывается). Может принимать значения от 0 до 12. По умолчанию 0 - не учитывается", AllowReference = true, Default = 0)] object depthInMonths,
            [RennoTraArgument(Name = "Freezing Type", Description = "Использовать заморозку рейтингов (Empty - не использовать, 0 или RussianObjects - заморозка рейтингов BIG3 на 01.02.2022 для российских объектов рейтинга, 1 или AllObjects - заморозка рейтингов BIG3 на 01.02.2022 для всех объектов рейтинга). По умолчанию Empty", AllowReference = true, Default = null)] object freezingType,
            [RennoTraArgument(Name = "At Least Two RA", Description = "Наличие оценок не менее, чем от 2-х КРА. По умолчанию ЛОЖЬ", AllowReference = true, Default = false)] object atLeastTwoRA,
            [RennoTraArgument(Name = "Fields", Description = "Список полей - строка или диапазон ячеек. По умолчанию выводятся все поля", AllowReference = true, Default = null)] object fields,
            [RennoTraArgument(AllowReference = true, Name = "Show Header", Description = "Отображать заголовки полей. 0 или None - не отображать, 1 или Codes - отображать коды полей, 2 или Captions - отображать описания полей (по умолчанию)", Default = ShowHeader.Captions)] object showHeader,
            [RennoTraArgument(Name = "Auto Clean", Description = "Автоматическое очищение диапазона под функцией. 0 или None - не очищать; 1 или Table - очищать диапазон, необходимый для таблицы; 2 или UsedRange - очищать диапазон, использованный функцией (отображается при нажатии ctrl+A); 3 или Full - очищать использованный диапазон и все ячейки ниже и правее таблицы", Default = AutoClean.Table)] object autoClean
        )
        {
            var prepared = PrepareCall(MethodBase.GetCurrentMethod(), companyTypedIds, date, aggType, usingType, priorityRa, ratingCodes, scaleCode, depthInMonths, freezingType, atLeastTwoRA, fields, showHeader, autoClean);
            if (prepared.HasError)
                return prepared.Error;

            // With ignoreErrors a request object is still used after a failed parse. The result
            // flag is checked only after auto-clean, so the clean step still runs for a call whose
            // arguments did not parse.
            var hasRequest = BaseParamsParser.TryCreateRequest<CompanyRatingsCustomAggRequest>(prepared, out var request, ignoreErrors: true);

            // These field codes serve both as the default selection and as the list of allowed
            // values checked further down.
            var allFields = _fieldsProvider.GetFields<RatingAggCompanyResult>();
            var allFieldNames = allFields.Select(c => c.Code).ToArray();
            // A missing or empty Fields argument means every field, in metadata order.
            if (!request.Fields.HasAny())
            {
                request.Fields = allFieldNames;
            }

            // The clean area is one column per field and one row per company, plus one header row
            // unless ShowHeader is None. For example, 5 companies with captions give 6 rows.
            // CompanyTypedIds may be null after a failed parse, hence the zero fallback. A false
            // result is reported as an intersection error.
            if (!BaseFunctionExt.CleanAuto(request, Factory, request.AutoClean, request.Fields.Length, (request.CompanyTypedIds?.Length ?? 0) + (request.ShowHeader == ShowHeader.None ? 0 : 1)))
            {
                return IntersectionError(prepared);
            }

            if (!hasRequest)
            {
                return ErrorReport(request);
            }

            // A header needs a row above the formula cell, and row 0 has none.
            if (request.Caller.RowFirst == 0 && request.ShowHeader != ShowHeader.None)
            {
                return GenericError(prepared, "Над ячейкой с формулой нет места для вывода заголовка");
            }

            if (request.CompanyTypedIds.HasNothing())
            {
                return GenericError(prepared, "Не указано ни одной компании");
            }

            // Collects requested codes that are not known field codes; the error lists the valid
            // ones so the user can correct the argument.
            var invalidFields = request.Fields.NotIn(allFieldNames);
            if (invalidFields.Any())
                return InvalidArgumentError(prepared, "Fields", invalidFields, allFieldNames);

            // Any entry in the second element of the cache result stops the call with a not-found
            // error that names the ids taken from its keys.
            var (_, found) = _companiesCache.FindItems(request.CompanyTypedIds);
            if (found.HasAny())
            {
                return NotFoundCompanyIdError(prepared, found.Keys.GetIds(), "Company TypedIds");
            }

            // A caller spanning more than one column is treated as an array formula. The data is
            // then returned directly instead of being written by macro operations.
            var isArrayFunction = request.Caller.ColumnFirst != request.Caller.ColumnLast;

            return ReturnCallAsync(prepared, async () =>
            {
                IEnumerable<RatingAggCompanyResult> companyRatings;
                try
                {
                    // The request options are passed through as parsed; ratingList is a fixed
                    // value for this function.
                    companyRatings = await _ratingComProvider.GetRatingAggCompanyAsync(
                        request.CompanyTypedIds,
                        request.Date,
                        request.RatingCodes,
                        request.PriorityRA,
                        request.UsingType,
                        request.AggType,
                        request.ScaleCode,
                        request.DepthInMonths,
                        request.FreezingType,
                        request.AtLeastTwoRA,
                        ratingList: "1");
                }
                catch (Exception ex)
                {
                    // A known exception type prefixes the message with the argument name, for
                    // example a bad scale code yields the "Scale Code" argument in the text;
                    // otherwise only ex.Message is shown.
                    var argName = _argumentNameByException.GetValueOrDefault(ex.GetType());
                    var errorMessage = argName == null ? ex.Message : $"Ошибка в аргументе \"{argName}\". {ex.Message}";
                    return GenericError(prepared, errorMessage);
                }

                // Metadata is looked up by HasName in the requested order, so Formats and Captions
                // line up column by column with Fields; an unmatched code yields a null format and
                // a null caption.
                var fieldColumns = request.Fields.Select(f => allFields.FirstOrDefault(cf => cf.HasName(f))).ToList();

                // Captions prefer the Russian name and fall back to the code.
                var table = new TableDefinition<RatingAggCompanyResult>(companyRatings)
                {
                    Fields = request.Fields,
                    Formats = fieldColumns.Select(f => f?.NumberFormat),
                    Captions = fieldColumns.Select(f => f?.NameRus ?? f?.Code),
                    ShowHeader = request.ShowHeader
                };
                // This second intersection check uses the real table size, since the number of
                // returned rows need not equal the number of companies sized at the clean step.
                if (request.IntersectsWith(table.GetEntireRange(request.Caller)))
                {
                    return IntersectionError(prepared);
                }

                if (isArrayFunction)
                {
                    // Dates in the returned array are converted to dd.MM.yyyy text.
                    return table.GetDataArray().ConvertDates("dd.MM.yyyy");
                }

                // Formats and rows are applied in one macro run, formats listed first, and the
                // formula cell itself receives the table's first value.
                new List<IExcelOperation>
                {
                    Factory.ApplyFormatsOperation(request.Caller, table),
                    Factory.RowsToTableOperation(request.Caller, table)
                }.PerformOperationsAsMacro();
                return table.GetFirstValue();
            });
        }

        /// <summary>
        /// Typed form of the worksheet arguments that TryCreateRequest fills. Date, PriorityRA and
        /// FreezingType are nullable to match their null defaults.
        /// </summary>
        internal class CompanyRatingsCustomAggRequest : ExcelInvokeParams
        {
            public TypedId[] CompanyTypedIds { get; set; }
            public DateTime? Date { get; set; }
            public AggTypeMany AggType { get; set; }
            public UsingTypePriority UsingType { get; set; }
            public AgencyCode? PriorityRA { get; set; }
            public string[] RatingCodes { get; set; }
            public int ScaleCode { get; set; }
            public int DepthInMonths { get; set; }
            public FreezingType? FreezingType { get; set; }
            public bool AtLeastTwoRA { get; set; }
            public string[] Fields { get; set; }
            public ShowHeader ShowHeader { get; set; }
            public AutoClean AutoClean { get; set; }
        }
    }
}
