/*
 * Provides an Excel function that loads one company's ratings on a date and writes them as a table
 * from the calling cell. Arguments are parsed into a CompanyRatingsRequest. If parsing fails with
 * a zero id and auto-clear on, the old output is cleared before the error is returned. Inside the
 * async callback, requested ratings are checked against the rating classifier and then fetched
 * from the rating API with a matching filter. The rows are ordered by award date and narrowed to
 * the requested ratings. The result is laid out with mapped column names, checked for overlap,
 * optionally cleared under, and written.
 */
using DataHubAdapter;
using RennoTra.Operations;
using RennoTra.Providers;
using Common;
using ExcelDna.Integration;
using System;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using Common.TableExtensions;
using Efir.DataHub.Models.Models.Rating;

namespace RennoTra.EfirFunctions.Rating
{
    internal class CompanyRatingsFunction : BaseTableFunction
    {
        private readonly IRatingApi _ratingApi;
        private readonly IRatingsProvider _ratingsProvider;

        /// <summary>
        /// Default output columns, used here only to size the clear after a failed parse; they
        /// repeat the DefaultValue list on the argument.
        /// </summary>
        private static readonly string[] _defaultFields = new[]
        {
            "Name",
            "Last",
            "Outlook",
            "Change",
            "Time"
        };

        public CompanyRatingsFunction(FunctionRequirements requirements, IRatingApi ratingApi, IRatingsProvider ratingsProvider,
            IOperationsFactory factory) : base(requirements, factory)
        {
            _ratingApi = ratingApi;
            _ratingsProvider = ratingsProvider;
        }

        [ExcelFunction(Description = "Загружает рейтинги компании", Category = "EFIR Functions", IsVolatile = false)]
        public object CompanyRatings(
            [ExcelArgument(Name = "Company Code", Description = "Один из кодов компании (ОКПО, ОГРН, ИНН, FinInstId)")] object id,
            [ExcelArgument(Name = "Code Type", Description = "(необязательный) Тип кода компании")] [DefaultValue(null)] [AcceptableValues("FININSTID", "INN", "OGRN", "ИНН", "ОГРН", "A2", "А2", "A3", "А3")] object codeType,
            [ExcelArgument(Name = "Date", Description = "Рейтинги на эту дату - строка или ячейка в формате DD.MM.YYYY")] object date,
            [ExcelArgument(Name = "Ratings", Description = "Список нужных рейтингов компании через запятую или звёздочка - загрузить все рейтинги")] [DefaultValue(null)] object ratings,
            [ExcelArgument(Name = "Rating Fields", Description = "(необязательный) Список возвращаемых колонок: Name, Last, Outlook, Change, Time")] [DefaultValue(new[]{"Name", "Last", "Outlook", "Change", "Time"})] [AcceptableValues("Name", "Last", "Outlook", "Change", "Time")] object ratingFields,
            [ExcelArgument(Name = "Auto Clear", Description = "(необязательный) Флаг (0 или 1), указывающий на необходимость очистки старых данных")] [DefaultValue(true)] object autoClear,
            [ExcelArgument(Name = "Show Header", Description = "(необязательный) Флаг (0 или 1), указывающий на необходимость отображения заголовка (по умолчанию - 1)")] [DefaultValue(true)] object showHeader)
        {
            var prepared = PrepareCall(MethodBase.GetCurrentMethod(), id, codeType, date, ratings, ratingFields, autoClear, showHeader);
            if (prepared.HasError)
                return prepared.Error;

            // With ignoreErrors the partly filled request is still read in the failure branch
            // below.
            if (!BaseParamsParser.TryCreateRequest<CompanyRatingsRequest>(prepared, out var request, ignoreErrors: true))
            {
                // Очищаем таблицу при пустом id
                if (request.Id == 0 && BaseParamsParser.TryParse<bool>(autoClear, out var clear) && clear)
                {
                    // The width is parsed again from the raw ratingFields argument, falling back
                    // to _defaultFields, so the clear can be sized even when the request did not
                    // parse.
                    var fields = BaseParamsParser.Parse<string[]>(ratingFields, _defaultFields);
                    BaseFunctionExt.ClearUsedRange(request, Factory, fields.Length, 0);
                }
                return ErrorReport(request);
            }

            return ReturnCallAsync(prepared, async () =>
            {
                // Проверка списка рейтингов
                if (request.Ratings.HasAny() && request.Ratings.First() != "*")
                {
                    // A leading "*" or an empty list skips this check; otherwise each requested
                    // item must match a classifier entry's code name or its id written as text.
                    var listRatings = await _ratingsProvider.GetRatingsExAsync();
                    var invalidRatings = request.Ratings.NotIn(listRatings.SelectMany(r => new[] { r.code_name, r.id.ToString() }));
                    if (invalidRatings.Any())
                        return InvalidArgumentError(prepared, "Ratings", invalidRatings, new[] { "(См. классификатор рейтингов)" });
                }

                // The filter is built from the same Ratings list that is used below to select
                // rows.
                var getRatingsTask = await _ratingApi.CompanyRatingsAsync(new CompanyRatingsRequestExt
                {
                    Id = request.Id.ToString(),
                    idType = request.CodeType,
                    date = request.Date,
                    filter = RatingsProvider.FilterForRatings(request.Ratings)
                });
                // ValueOrThrow unwraps the API result; rows are sorted by award date ascending,
                // and a null result becomes a load error.
                var companyRatings = getRatingsTask.ValueOrThrow()?.OrderBy(r => r.date_award);
                if (companyRatings == null)
                {
                    return GenericError(prepared, "Ошибка при загрузке рейтингов компании");
                }

                // For a specific list, rows are emitted in the order of the requested items, each
                // matching by invariant code-name equality or a numeric hid. For {"12", "X"}, rows
                // with hid 12 come first, then rows named X, and each group keeps award-date
                // order. A row matching two items appears twice, and an empty list selects no
                // rows.
                var companyRatingsFields = request.Ratings != null && (request.Ratings.FirstOrDefault() != "*")
                    ? request.Ratings.SelectMany(rating => companyRatings.Where(row => row.code_name.EqualsInvariant(rating) || (int.TryParse(rating, out var ratingId) && row.hid == ratingId)))
                    : companyRatings;

                // Table fields are the user names mapped by ReplaceCompanyRatingField, while
                // captions keep the names as the user typed them; the boolean header flag becomes
                // Captions or None.
                var table = new TableDefinition<CompanyRatingsFields>(companyRatingsFields)
                {
                    Fields = request.RatingFields.Select(r => RatingsProvider.ReplaceCompanyRatingField(r)).ToArray(),
                    Captions = request.RatingFields,
                    ShowHeader = request.ShowHeader ? ShowHeader.Captions: ShowHeader.None
                };
                if (request.IntersectsWith(table.GetEntireRange(request.Caller)))
                {
                    return IntersectionError(prepared);
                }

                // Clearing happens only after the overlap check passed and before writing, sized
                // by the table width.
                if (request.AutoClear)
                {
                    BaseFunctionExt.ClearUsedRange(request, Factory, table.Width, 0);
                }

                return table.RowsToTableOperation(request.Caller, Factory);
            });
        }

        /// <summary>
        /// Id is numeric, and zero is treated as an absent id in the failure branch; Date is not
        /// nullable, unlike the other rating functions.
        /// </summary>
        private class CompanyRatingsRequest : ExcelInvokeParams
        {

            public long Id { get; set; }
            public string CodeType { get; set; }
            public DateTime Date { get; set; }
            public string[] Ratings { get; set; }
            public string[] RatingFields { get; set; }
            public bool AutoClear { get; set; }
            public bool ShowHeader { get; set; }
        }
    }
}
