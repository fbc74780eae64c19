/*
 * Provides an Excel worksheet function that loads a company's rating history and writes it as a
 * table anchored at the calling cell. The entry method binds the Excel arguments into a private
 * request object and puts the date range in order. It also adds the Name and Date columns to the
 * field list and hands a deferred callback to ReturnCall. That callback, GetHistory, fetches
 * ratings from the injected provider and keeps only rows whose fininstid or hid has a value. It
 * then rejects output that would overlap the caller, optionally clears old data, and builds the
 * table operation.
 */
using Common;
using Common.TableExtensions;
using RennoTra.Models;
using RennoTra.Operations;
using RennoTra.Providers;
using ExcelDna.Integration;
using System;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;

namespace RennoTra.EfirFunctions.Rating
{
    class CompanyRatingsHistoryFunction : BaseTableFunction
    {        
        /// <summary>
        /// Set once in the constructor and read only by GetHistory.
        /// </summary>
        readonly IRatingsProvider _ratingsProvider;

        public CompanyRatingsHistoryFunction(FunctionRequirements requirements, IRatingsProvider ratingsProvider, IOperationsFactory factory)
            : base(requirements, factory) 
        {
            this._ratingsProvider = ratingsProvider;
        }

        [ExcelFunction(
            Description = "Загружает историю рейтингов компании",
            Category = "EFIR Functions",
            IsVolatile = false)]
        public object CompanyRatingsHistory(
            
            [ExcelArgument(
                Name = "Company Code",
                Description = "Один из кодов компании (ОКПО, ОГРН, ИНН, FinInstId)",
                AllowReference = true),
            ]
            object id,
            
            [ExcelArgument(
                Name = "Code Type",
                Description = "(необязательный) Тип кода компании",
                AllowReference = true),
            ]
            [DefaultValue((string)null)]
            object codeType,

            [ExcelArgument(
                Name = "End Date",
                Description = "Конечная дата",
                AllowReference = true),
            ]
            object endDate,

            [ExcelArgument(
                Name = "Start Date",
                Description = "(необязательный) Начальная дата",
                AllowReference = true),
            ]
            [DefaultValue((string)null)]
            object startDate,

            [ExcelArgument(
                Name = "Ratings",
                Description = "Список нужных рейтингов компании через запятую",
                AllowReference = true),
            ]
            [DefaultValue("*")]
            object ratings,

            [ExcelArgument(
                Name = "Rating Fields",
                Description = "(необязательный) Список возвращаемых колонок: Agency, Name, Last, Outlook, Change, Date",
                AllowReference = true),
            ]
            [DefaultValue(new string[] { "Agency", "Name", "Last", "Outlook", "Change", "Date" })]    
            [AcceptableValues("Agency", "Name", "Last", "Outlook", "Change", "Date")]
            object ratingFields,

            [ExcelArgument(
                Name = "Sort",
                Description = "(необязательный) Способ сортировки",
                AllowReference = true),
            ]
            [DefaultValue(CompanyRatingsHistSortType.DateDesc)]
            object sort,

            [ExcelArgument(
                Name = "Show Header",
                Description = "(необязательный) Флаг (0 или 1), указывающий на необходимость загрузки имен столбцов",
                AllowReference = true),
            ]
            [DefaultValue(true)]
            object showHeader,

            [ExcelArgument(
                Name = "Auto Clear",
                Description = "(необязательный) Флаг (0 или 1), указывающий на необходимость очистки старых данных",
                AllowReference = true),
            ]
            [DefaultValue(true)]
            object autoClear)
        {
            // Passes the reflected metadata of this method together with every argument, in the
            // same order as the parameter list.
            var callInfo = PrepareCall(
                    MethodInfo.GetCurrentMethod(),
                id,
                    codeType, endDate, startDate,
                    ratings, ratingFields,
                sort,
                    showHeader, autoClear
                    );
            
            if (callInfo.HasError)
                return callInfo.Error;

            // When binding fails, the partly filled request is passed to ErrorReport to build the
            // error value.
            if (!BaseParamsParser.TryCreateRequest(callInfo, out CompanyRatingsRequest request))
                return ErrorReport(request);

            // End Date is required, so a value that cannot be parsed returns an argument error
            // naming that parameter.
            if (!request.TryParse(endDate, out DateTime end))
                return InvalidArgumentError(callInfo, "End Date", endDate);
            request.EndDate = end;
            // A missing or unparseable start date falls back to DateTime.MinValue, which leaves
            // the range open back to the earliest possible date.
            request.StartDate = request.Parse(startDate, DateTime.MinValue);
            // A reversed range is swapped rather than rejected. If the end is earlier than the
            // start, the two values trade places.
            if (request.EndDate < request.StartDate)
            {
                var start = request.StartDate;
                request.StartDate = request.EndDate;
                request.EndDate = start;
            }

            // Name and Date are appended when absent and the caller's order is kept. A request for
            // only "Last" yields the columns Last, Name, Date.
            var fieldList = request.RatingFields.ToList();
            if (!fieldList.Contains("Name"))
                fieldList.Add("Name");
            if (!fieldList.Contains("Date"))
                fieldList.Add("Date");
            request.RatingFields = fieldList.ToArray();

            // The local function captures the fully prepared request, so GetHistory runs only if
            // ReturnCall invokes it.
            object CallFunction() => GetHistory(request);
            return ReturnCall(callInfo, request, CallFunction);
        }

        object GetHistory(CompanyRatingsRequest request)
        {
            // .Result blocks the calling thread until the provider's async call finishes. Rows
            // where both fininstid and hid are null are dropped before the table is built.
            var providedData = Task.Run(async () => await _ratingsProvider.GetCompanyRatingsHistAsync(new TypedId(request.Id, request.CodeType), request.StartDate, request.EndDate, request.Ratings, request.Sort)).Result.Where(rating => rating.fininstid.HasValue || rating.hid.HasValue);
            var tableDef = new TableDefinition<CompanyRatingsHistFieldsEx>(providedData)
            {
                Fields = request.RatingFields,
                ShowHeader = request.ShowHeader ? ShowHeader.Yes : ShowHeader.No
            };
                    
            // The table's whole footprint, computed from the caller cell, is checked before
            // anything is written, so an overlapping layout returns an error instead of output.
            if (request.IntersectsWith(tableDef.GetEntireRange(request.Caller)))
                return IntersectionError(request.CallInfo);
            // Clearing comes after the intersection check, so no old data is erased when the call
            // is about to fail.
            if(request.AutoClear)
                BaseFunctionExt.ClearUsedRange(request, this.Factory, tableDef.Width, 0);
            return tableDef.RowsToTableOperation(request.Caller, this.Factory);
        }

        /// <summary>
        /// Its properties are filled by BaseParamsParser.TryCreateRequest and then adjusted by the
        /// entry method before GetHistory reads them.
        /// </summary>
        private class CompanyRatingsRequest : ExcelInvokeParams
        {
            public CompanyRatingsRequest() { }
            public string Id { get; set; }
            public string CodeType { get; set; }
            public DateTime StartDate { get; set; }
            public DateTime EndDate { get; set; }
            public string[] Ratings { get; set; }
            public string[] RatingFields { get; set; }
            public CompanyRatingsHistSortType Sort { get; set; }
            public bool ShowHeader { get; set; }
            public bool AutoClear { get; set; }
        }
    }
}
