/*
 * Excel function that returns the rating history of one instrument and its related companies over
 * a date range. The synchronous part parses the ten arguments into InstrRatingsHistoryRequest and
 * rejects an ISIN that the instrument cache does not know. It also fills in or checks the column
 * list and puts the dates in ascending order. The async part validates the requested rating names
 * through the ratings provider and runs ConvertToUserIds on the request. GetHistoryAsync then
 * parses the same request's rating lists as integers and queries the rating API. The mapped rows
 * become a table, and the old range can be cleared first. Because one request object is read and
 * changed across these steps, their order matters.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using Common;
using RennoTra.Caches;
using RennoTra.Models;
using ExcelDna.Integration;
using DataHubAdapter;
using Efir.DataHub.Models.Requests.V2.Rating;
using RennoTra.Models.SheetFunctions;
using RennoTra.Operations;
using RennoTra.Providers;
using Common.TableExtensions;

namespace RennoTra.EfirFunctions.Rating
{
    /// <summary>
    ///     Функция для загрузки истории рейтингов
    /// </summary>
    internal class InstrRatingsHistoryFunction : BaseTableFunction
    {
        private readonly IRatingsProvider _ratingsProvider;
        private readonly IRatingApi _ratingApi;
        private readonly IFinToolCache _finToolCache;
        private readonly RennoTra.IEfirMapper _mapper;

        /// <summary>
        /// Функция для загрузки истории рейтингов
        /// </summary>
        public InstrRatingsHistoryFunction(FunctionRequirements requirements,
            IRatingsProvider ratingsProvider,
            IRatingApi ratingApi,
            IFinToolCache finToolCache,
            RennoTra.IEfirMapper mapper,
            IOperationsFactory factory) : base(requirements, factory)
        {
            _ratingsProvider = ratingsProvider;
            _ratingApi = ratingApi;
            _finToolCache = finToolCache;
            _mapper = mapper;
        }

        [ExcelFunction(Description = "Загружает историю рейтингов инструмента и связанных с ним компаний", Category = "EFIR Functions", IsVolatile = false)]
        public object InstrRatingsHistory(
            [ExcelArgument(Name = "Isin", Description = "ISIN инструмента", AllowReference = true)] object isin,
            [ExcelArgument(Name = "End Date", Description = "Конечная дата", AllowReference = true)] object endDate,
            [ExcelArgument(Name = "Start Date", Description = "(необязательный) Начальная дата", AllowReference = true)] [DefaultValue((string)null)] object startDate,
            [ExcelArgument(Name = "Bond Ratings", Description = "Список нужных рейтингов инструмента через запятую или звёздочка - загрузить все рейтинги", AllowReference = true)] [DefaultValue((string)null)] object bondRatings,
            [ExcelArgument(Name = "Company Ratings", Description = "Список нужных рейтингов компаний через запятую или звёздочка - загрузить все рейтинги", AllowReference = true)] [DefaultValue((string)null)] object companyRatings,
            [ExcelArgument(Name = "Company Flags", Description = "(необязательный) Битовая маска: 1 - эмитент-оператор, 2 - реальный заёмщик, 4 - гарант", AllowReference = true)] [DefaultValue(CompanyFlags.Issuer)] [AcceptableValues(CompanyFlags.Issuer, CompanyFlags.Borrower, CompanyFlags.Guarant)] object companyFlags,
            [ExcelArgument(Name = "Rating Fields", Description = "(необязательный) Список возвращаемых колонок: Agency, Name, Last, Outlook, Change, Date, Role", AllowReference = true)] [DefaultValue((string)null)] [AcceptableModel(typeof(IRatingRow))] object ratingFields,
            [ExcelArgument(Name = "Sort", Description = "(необязательный) Способ сортировки", AllowReference = true)] [DefaultValue(SortOrder.RoleU_AgencyU_NameU_DateD)] object sort,
            [ExcelArgument(Name = "Show Header", Description = "(необязательный) Флаг (0 или 1 (по умолчанию)), указывающий на необходимость отображения имен колонок", AllowReference = true)] [DefaultValue(true)] object showHeader,
            [ExcelArgument(Name = "Auto Clear", Description = "(необязательный) Флаг (0 или 1 (по умолчанию)), указывающий на необходимость очистки старых данных", AllowReference = true)] [DefaultValue(true)] object autoClear)
        {
            var callInfo = PrepareCall(System.Reflection.MethodBase.GetCurrentMethod(),
                new[] {isin, endDate, startDate, bondRatings, companyRatings, companyFlags, ratingFields, sort, showHeader, autoClear});

            if (callInfo.HasError)
                return callInfo.Error;

            // The request is still passed to ErrorReport on failure, so the report is built from
            // the partly filled request.
            if (!BaseParamsParser.TryCreateRequest(callInfo, out InstrRatingsHistoryRequest request, false))
                return ErrorReport(request);

            // The ISIN is checked against the local cache before any network call, and the cached
            // item itself is discarded.
            if (!_finToolCache.TryFindItem(request.Isin, out _))
                return InvalidInstrumentIdError(callInfo, request.Isin, "Isin");
            
            // Omitting Rating Fields selects every exact property name of IRatingRow, which also
            // satisfies the Name and Date check below.
            if (request.RatingFields == null)
                request.RatingFields = typeof(IRatingRow).GetExactPropertyNames();

            // Both Name and Date must be present unless "*" is listed. For example, {Agency, Name}
            // is rejected, {Name, Date, Role} passes, and {*} passes.
            if (!request.RatingFields.ContainsInvariant("Name") || !request.RatingFields.ContainsInvariant("Date"))
                if (!request.RatingFields.ContainsInvariant("*"))
                    return GenericError(callInfo, "В аргументе Rating Fields не указаны обязательные поля Name и Date");

            // Reversed bounds are swapped instead of rejected, so the API always receives
            // StartDate no later than EndDate.
            if (request.EndDate < request.StartDate)
            {
                var temp = request.StartDate;
                request.StartDate = request.EndDate;
                request.EndDate = temp;
            }

            return ReturnCallAsync(callInfo, async () =>
            {
                // A false isValid returns the offending argument and its bad values together with
                // a pointer to the ratings classifier.
                var (isValid, errorValue, invalidValues) = await _ratingsProvider.CheckRatings(request);
                if (!isValid)
                    return InvalidArgumentError(callInfo, errorValue, invalidValues, new[] { "См. классификатор рейтингов" });

                // The result is not used and the request is its only input, so this step works by
                // changing the request before GetHistoryAsync reads it.
                await _ratingsProvider.ConvertToUserIds(request);

                var history = await GetHistoryAsync(request);
                // Null here means the API returned no value. An empty sequence still produces a
                // table.
                if (history == null)
                    return GenericError(callInfo, "Ошибка загрузки исторических данных");

                var tableDefinition = new TableDefinition<IRatingRow>(history)
                {
                    ShowHeader = request.ShowHeader ? ShowHeader.Show : ShowHeader.Hide,
                    Fields = request.RatingFields
                };

                // Clearing uses the width of the new table, and it happens before the new rows are
                // written.
                if (request.AutoClear)
                {
                    request.ClearUsedRange(Factory, tableDefinition.Width);
                }

                return tableDefinition.RowsToTableOperation(callInfo.Caller, Factory);
            });
        }

        /// <summary>
        /// Private argument model that holds one property per Excel argument and is passed to the
        /// ratings provider through IRatingsRequest.
        /// </summary>
        private class InstrRatingsHistoryRequest : ExcelInvokeParams, IRatingsRequest
        {
            public string Isin { get; set; }
            public DateTime StartDate { get; set; }
            public DateTime EndDate { get; set; }
            public string[] BondRatings { get; set; }
            public string[] CompanyRatings { get; set; }
            public CompanyFlags CompanyFlags { get; set; }
            public string[] RatingFields { get; set; }
            public SortOrder Sort { get; set; }
            public bool ShowHeader { get; set; }
            public bool AutoClear { get; set; }
        }

        /// <summary>
        /// Each member's position gives the integer sent as the API's sort value, 0 to 3. The
        /// default argument is the first member, so reordering the members changes what the server
        /// is asked for.
        /// </summary>
        private enum SortOrder
        {
            RoleU_AgencyU_NameU_DateD,

            RoleU_AgencyU_NameU_DateU,

            RoleU_DateU_AgencyU_NameU,

            RoleU_DateD_AgencyU_NameU
        }

        private async Task<IEnumerable<SecurityRatingsHistFieldsEx>> GetHistoryAsync(InstrRatingsHistoryRequest request)
        {
            // A missing or unparsable list becomes an empty array, so the concatenation and the
            // request never hold null.
            var bondRatings = BaseParamsParser.Parse(request.BondRatings, (int[]) null) ?? Array.Empty<int>();
            var companyRatings = BaseParamsParser.Parse(request.CompanyRatings, (int[]) null) ?? Array.Empty<int>();
            // Bond and company ids are combined. For example, bond {3, 7} and company {12} give
            // {3, 7, 12}.
            var ratings = bondRatings.Concat(companyRatings).ToArray();

            // The bondRatings field receives the combined array and companyRatings receives only
            // the company ids. The flags bitmask is passed as its integer value, for example 1 | 4
            // = 5 for operator-issuer plus guarantor.
            var ratingRequest = new SecurityRatingsHistRequest
            {
                isin = request.Isin,
                dateFrom = request.StartDate,
                dateTo = request.EndDate,
                bondRatings = ratings,
                companyRatings = companyRatings,
                flags = (int) request.CompanyFlags,
                sort = (int)request.Sort
            };

            // ValueOrNull is given the call's logger, and a null result flows through the
            // null-conditional below as a null history.
            var ratingHistoryFields = await _ratingApi
                .SecurityRatingsHistAsync<SecurityRatingsHistRequest, Efir.DataHub.Models.Models.Rating.SecurityRatingsHistFields>(ratingRequest).ValueOrNull(request.CallInfo.Logger);

            // Select is lazy, so each API row is mapped to SecurityRatingsHistFieldsEx only when
            // the table enumerates it.
            return ratingHistoryFields?.Select(row => _mapper.Map<SecurityRatingsHistFieldsEx>(row));
        }
    }
}
