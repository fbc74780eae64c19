/*
 * Implements an Excel worksheet function that returns aggregated company rating levels as a table.
 * The call runs in a fixed order: PrepareCall checks the raw arguments, BaseParamsParser turns
 * them into a CompanyRatingsAggRequest, and CheckCodesExists looks the codes up in the companies
 * cache. Next the output column list is built, and ReturnCall runs the provider query. The query's
 * rows are stamped with the codes that were requested and then flattened into an array in the
 * column order.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Autofac;
using Common;
using Common.RowExtensions;
using DataHubAdapter;
using RennoTra.Common;
using RennoTra.Models;
using RennoTra.Models.Ratings;
using RennoTra.Providers;
using Efir.DataHub.Models.Models.Rating;
using ExcelDna.Integration;
using RennoTra.Operations;

namespace RennoTra.EfirFunctions.Rating
{
    /// <summary>
    /// Класс реализует формулу RCOMPANYRATINGSAGG
    /// </summary>
    class CompanyRatingsAggFunction : BaseTableFunction
    {
        private readonly IRatingsProvider _provider;
        private readonly ICompaniesCache _companiesCache;
        private const string DefaultCompanyField = "company_name";
        /// <summary>
        /// Codes whose type is in this list are not looked up in the companies cache by
        /// CheckCodesExists. They still go to the ratings provider.
        /// </summary>
        private static readonly string[] _codesNotInCache = { "A2", "A3" };
        public CompanyRatingsAggFunction(FunctionRequirements requirements, IRatingsProvider provider, DataHubAdapter.ICompaniesCache companiesCache, IOperationsFactory factory) : base(requirements, factory)
        {
            _provider = provider;
            _companiesCache = companiesCache;
        }

        #region Параметры функции  RCOMPANYRATINGAGG
        /// <summary>
        /// Holds the typed form of the worksheet arguments, which BaseParamsParser.TryCreateRequest
        /// fills from the prepared call.
        /// </summary>
        internal class CompanyRatingsAggRequest : ExcelInvokeParams
        {
            public TypedId[] CodesTypes { get; set; }
            public DateTime? Date { get; set; }

            public MinMaxAggregationMethod AggType { get; set; }

            public string UsingType { get; set; }

            public string PriorityRa { get; set; }

            public Language Lang { get; set; }

            public ShowCompanyName CompanyName { get; set; }
            public string[] Scale { get; set; }
        }
        #endregion

        [ExcelFunction(Description = "Возвращает таблицу с данными по уровням рейтингов на заданную дату по одной или нескольким компаниям", Category = "EFIR Functions", IsVolatile = false)]
        [Obsolete]
        public object CompanyRatingsAgg(
            [ExcelArgumentAttribute(Name = "Codes and Types", Description = "Диапазон ячеек с кодами компаний и (опционально) типами этих кодов", AllowReference = true), KeepEmptyStrings]
            object codesTypes,
            [ExcelArgumentAttribute(Name = "Date", Description = "(необязательный) Дата, на которую должны быть загружены данные.", AllowReference = true), DefaultValue(null)]
            object date,
            [ExcelArgumentAttribute(Name = "AggType", Description = "Идентификатор типа агрегата. Допустимые значения: MIN, MAX. По умолчанию MAX", AllowReference = true), DefaultValue("MAX"), AcceptableValues("MIN", "MAX")]
            object aggType,
            [ExcelArgumentAttribute(Name = "Using Type", Description = "Вариант использования иностранных и российских рейтингов (действует только на российские компании)", AllowReference = true), DefaultValue(null), AcceptableValues("RUS", "COMPOSITE", "BIG3")]
            object usingType,
            [ExcelArgumentAttribute(Name = "Priority RA", Description = "Приоритетное российское рейтинговое агентство. AKRA/MAX.", AllowReference = true), DefaultValue(null), AcceptableValues("AKRA", "MAX")]
            object priorityRa,
            [ExcelArgumentAttribute(Name = "Lang", Description = "(необязательный) язык надписей: 0-(умолчание) русский, 1-английский"), DefaultValue(Language.Russian)]
            object lang,
            [ExcelArgumentAttribute(Name = "Show Company Name", Description = "(необязательный) Показ имени компании (0-не выводить, 1-(умолчание) краткое BridaZo, 2-полное BridaZo, 3-краткое СПАРК, 4-полное СПАРК, 5-краткое НРД, 6-полное НРД.", AllowReference = true), DefaultValue(ShowCompanyName.ShortBridaZo)]
            object companyName,
            [ExcelArgumentAttribute(Name = "Scale", Description = "(необязательный) Список шкал, по которым будет выводиться результат (agg_L5, agg_L12, agg_L26). По умолчанию agg_L26.", AllowReference = true), AcceptableModel(typeof(CompanyRatingsAggFields), new string[] { }), DefaultValue(new[] { "AGG_L26" })]
            object scale)
        {
            // Passes this method's metadata together with the raw arguments, in the same order as
            // the parameter list.
            var prepared = PrepareCall(MethodBase.GetCurrentMethod(), codesTypes, date, aggType, usingType, priorityRa, lang, companyName, scale);
            if (prepared.HasError)
            {
                return prepared.Error;
            }

            if (!BaseParamsParser.TryCreateRequest(prepared, out CompanyRatingsAggRequest request, false, false))
            {
                return ErrorReport(request);
            }

            // CheckCodesExists can also record a generic error and warnings on the request. These
            // stay on the request when it is later handed to ReturnCall.
            if (!CheckCodesExists(request))
            {
                return GenericError(prepared, "Ни один код компании не найден");
            }

            // The code for the name field depends on both the display option and the language, for
            // example short BridaZo in Russian or in English.
            var companyNameString = request.CompanyName.GetCompanyNameCode(request.Lang);

            // The column order here sets the column order of the returned array. The company name
            // comes first, followed by the scale fields in the order they were given.
            var listFields = new List<string>();
            if (request.CompanyName != ShowCompanyName.Skip)
            {
                listFields.Add(DefaultCompanyField);
            }

            // Each scale entry may itself hold several field names separated by ';' or ','. For
            // example, Scale {"AGG_L5;AGG_L12", "AGG_L26,"} with names shown gives company_name,
            // AGG_L5, AGG_L12, AGG_L26, and the trailing empty piece is dropped.
            request.Scale.ForEach(field =>
            {
                listFields.AddRange(field.Split(new[] { ';', ',' }, StringSplitOptions.RemoveEmptyEntries));
            });

            return ReturnCall(
                prepared,
                request,
                () =>
                {
                    // The async provider call runs on the thread pool and the calling thread
                    // blocks until it finishes. This way the continuations never need the thread
                    // that Excel is waiting on.
                    var result = Task.Run(() => _provider.GetCompanyRatingsAggAsync(request.CodesTypes, request.AggType, request.UsingType,
                        request.PriorityRa, companyNameString, request.Date)).GetAwaiter().GetResult();
                    // Each row is given the code and code type as the user supplied them, so they
                    // can be output as columns when listed in Scale.
                    result.ForEach(v =>
                    {
                        (v as CompanyRatingsAggFields).code = v.RequestedCode;
                        (v as CompanyRatingsAggFields).code_type = v.RequestedType;
                    });
                    return result.GetValuesArray(listFields);
                });
        }

        /// <summary>
        /// Excludes codes of the types in _codesNotInCache, then searches the cache for the rest. A
        /// summary message from the search becomes the request's generic error, and per-code
        /// descriptions are added as warnings. The caller treats a false result as meaning no
        /// company code was found.
        /// </summary>
        private bool CheckCodesExists(CompanyRatingsAggRequest request)
        {
            var codesNotInCache = request.CodesTypes.Where(v => !_codesNotInCache.ContainsInvariant(v.Type));
            var notFoundResult = _companiesCache.FindItems(codesNotInCache).GetFindResultSummary();

            if (notFoundResult.SummaryMessage.Is())
            {
                request.SetGenericError(notFoundResult.SummaryMessage);
            }

            if (notFoundResult.ResultDescr.HasAny())
            {
                request.Warnings.AddRange(notFoundResult.ResultDescr);
            }

            // A summary message or warnings do not by themselves make the check fail. Only the
            // summary's Any flag decides whether the function goes on.
            return notFoundResult.Any;
        }
    }
}
