/*
 * COM-visible facade over two rating providers for rating actions and histories, aggregated
 * company and instrument ratings, scales, scale ratios and aggregation lists. Each method passes
 * its reflection info, this instance, a provider delegate and the raw COM arguments to
 * MakeComCallAsync. It then reads a table result, or an int for GetRatingLevel. Where a provider
 * call is wrapped in a lambda, the lambda's typed parameters show what the raw arguments become
 * before the call.
 */
using System;
using System.ComponentModel;
using System.Reflection;
using System.Runtime.InteropServices;

using RennoTra.ComApi.Interfaces;
using RennoTra.Common;
using RennoTra.Helpers;
using RennoTra.Models;
using RennoTra.Providers;

using Efir.DataHub.Models.Models.Rating;
using Efir.DataHub.Models.Requests.V2.Rating;

namespace RennoTra
{
	/// <summary>
	/// Предоставляет доступ к методам контроллера Rating
	/// </summary>
	[Description("Предоставляет доступ к методам контроллера Rating")]
	[ClassInterface(ClassInterfaceType.None)]
	[ComVisible(true)]
	[Guid("3249FDEE-6440-488D-B026-F113A90C591C")]
	public class RatingComApi : BaseComApi, IRatingComApi
	{
		/// <summary>
		/// Serves every method except GetRatings and GetCompanyRatingsHistory.
		/// </summary>
		private readonly IRatingComProvider _provider = Container.Resolve<IRatingComProvider>();
		/// <summary>
		/// Used only by GetRatings and GetCompanyRatingsHistory.
		/// </summary>
		private readonly IRatingsProvider _ratingsProvider = Container.Resolve<IRatingsProvider>();

		/// <summary>
		/// Removed from the results of GetSecurityAggRatingsByAgency, RatingAggCompany,
		/// RatingAggSecurity and RatingAggRoleForSecurity; GetCompanyAggRatingsByAgency keeps both
		/// columns.
		/// </summary>
		private static readonly string[] _excludeFields = new[] { "AggLvl", "Value" };

		/// <summary>
		/// dateFrom is required. sort defaults to 1, ratingObjType to 0 and including_gov_org to
		/// true, and the rating and code filters may be left out.
		/// </summary>
		[Description("Возвращает рейтинговые события за период")]
		public ITableResult RatingActions(object dateFrom, object dateTo = null, int sort = 1, int ratingObjType = 0, bool including_gov_org = true, string ratingFilter = null, object fintoolCodes = null, object companyCodes = null)
			=> MethodBase.GetCurrentMethod().MakeComCallAsync(this, _provider.RatingsHistoryAsync, dateFrom, dateTo, sort, ratingObjType, including_gov_org, ratingFilter, fintoolCodes, companyCodes).GetTableResult();

		/// <summary>
		/// Returns one int read with GetValue&lt;int&gt;; ratingId and ratingValue are required and
		/// date is optional.
		/// </summary>
		[Description("Переводит буквенное значение рейтинга в числовое")]
		public int GetRatingLevel(int ratingId, string ratingValue, object date = null)
			=> MethodBase.GetCurrentMethod().MakeComCallAsync(this, _provider.GetRatingLevelAsync, ratingId, ratingValue, date).GetValue<int>();

		/// <summary>
		/// Uses Optional with DefaultParameterValue because object parameters cannot have non-null
		/// C# defaults. When omitted, aggType is 0, scaleCode is 3 and ratingList is the string
		/// "1".
		/// </summary>
		[Description("Возвращает агрегированные по агентствам RU и BIG3 рейтинги компаний")]
		public ITableResult GetCompanyAggRatingsByAgency(object companyTypedIds, [Optional, DefaultParameterValue(null)] object date, [Optional, DefaultParameterValue(null)] object ratingCodes, [Optional, DefaultParameterValue(0)] object aggType, [Optional, DefaultParameterValue(3)] int scaleCode, [Optional, DefaultParameterValue(null)] object freezingType, [Optional, DefaultParameterValue("1")] object ratingList)
			=> MethodBase.GetCurrentMethod().MakeComCallAsync(this, _provider.GetCompanyAggRatingsByAgencyForComAsync, companyTypedIds, date, ratingCodes, aggType, scaleCode, freezingType, ratingList).GetTableResult();

		/// <summary>
		/// Has the same defaults as the company form plus useExpectedRatings, which is false unless
		/// given. Unlike the company form, its result loses AggLvl and Value.
		/// </summary>
		[Description("Возвращает агрегированные по агентствам RU и BIG3 рейтинги указанных инструментов")]
		public ITableResult GetSecurityAggRatingsByAgency(object securityTypedIds, [Optional, DefaultParameterValue(null)] object date, [Optional, DefaultParameterValue(null)] object ratingCodes, [Optional, DefaultParameterValue(0)] object aggType, [Optional, DefaultParameterValue(false)] bool useExpectedRatings, [Optional, DefaultParameterValue(3)] int scaleCode, [Optional, DefaultParameterValue(null)] object freezingType, [Optional, DefaultParameterValue("1")] object ratingList)
			=> MethodBase.GetCurrentMethod().MakeComCallAsync(this, _provider.GetSecurityAggRatingsByAgencyAsync, securityTypedIds, date, ratingCodes, aggType, useExpectedRatings, scaleCode, freezingType, ratingList).GetTableResult().WithoutColumns(_excludeFields);

		/// <summary>
		/// The lambda sets what the raw arguments become: TypedId[] ids, DateTime? date, string[]
		/// codes, AgencyCode? from priorityRA, plus UsingTypePriority, AggTypeMany and
		/// FreezingType?. The parameters after aggType use ordinary C# defaults: scaleCode 3,
		/// depthInMonths 0, atLeastTwoRA false and ratingList "1".
		/// </summary>
		[Description("Возвращает агрегированные рейтинги компаний")]
		public ITableResult RatingAggCompany(object companyTypedIds, [Optional, DefaultParameterValue(null)] object date, [Optional, DefaultParameterValue(null)] object ratingCodes, [Optional, DefaultParameterValue(null)] string priorityRA, [Optional, DefaultParameterValue(0)] object usingType, [Optional, DefaultParameterValue(0)] object aggType, int scaleCode = 3, int depthInMonths = 0, object freezingType = null, bool atLeastTwoRA = false, string ratingList = "1")
			=> MethodBase.GetCurrentMethod().MakeComCallAsync(this,
				(TypedId[] ids, DateTime? d, string[] codes, AgencyCode? ra, UsingTypePriority ut, AggTypeMany at, int sc, int depth, FreezingType? ft, bool two, string list) => _provider.GetRatingAggCompanyAsync(ids, d, codes, ra, ut, at, sc, depth, ft, two, list),
				companyTypedIds, date, ratingCodes, priorityRA, usingType, aggType, scaleCode, depthInMonths, freezingType, atLeastTwoRA, ratingList).GetTableResult().WithoutColumns(_excludeFields);

		/// <summary>
		/// Forwards the method group directly, with useExpectedRatings placed between freezingType
		/// and atLeastTwoRA; its other defaults match RatingAggCompany.
		/// </summary>
		[Description("Возвращает агрегированные рейтинги инструментов")]
		public ITableResult RatingAggSecurity(object securityTypedIds, [Optional, DefaultParameterValue(null)] object date, [Optional, DefaultParameterValue(null)] object ratingCodes, [Optional, DefaultParameterValue(null)] object priorityRA, [Optional, DefaultParameterValue(0)] object usingType, [Optional, DefaultParameterValue(0)] object aggType, int scaleCode = 3, int depthInMonths = 0, object freezingType = null, bool useExpectedRatings = false, bool atLeastTwoRA = false, string ratingList = "1")
			=> MethodBase.GetCurrentMethod().MakeComCallAsync(this, _provider.GetRatingAggSecurityAsync, securityTypedIds, date, ratingCodes, priorityRA, usingType, aggType, scaleCode, depthInMonths, freezingType, useExpectedRatings, atLeastTwoRA, ratingList).GetTableResult().WithoutColumns(_excludeFields);

		/// <summary>
		/// The lambda inserts a fixed false between the guarantor filter and the freezing type, so
		/// that provider argument is never set from COM. roleCodes defaults to the string I,G, and
		/// depthInMonths reaches the provider as int?.
		/// </summary>
		[Description("Возвращает агрегированные рейтинги инструментов")]
		public ITableResult RatingAggRoleForSecurity(object securityTypedIds, [Optional, DefaultParameterValue(null)] object date, [Optional, DefaultParameterValue(null)] object ratingCodes, [Optional, DefaultParameterValue(null)] string priorityRA, [Optional, DefaultParameterValue(0)] object usingType, [Optional, DefaultParameterValue(0)] object aggType, [Optional, DefaultParameterValue("I,G")] string roleCodes, [Optional, DefaultParameterValue(3)] int scaleCode, [Optional, DefaultParameterValue(0)] int depthInMonths, [Optional, DefaultParameterValue(0)] object guarantorFilter, object freezingType = null, bool useExpectedRating = false, bool atLeastTwoRA = false, string ratingList = "1")
			=> MethodBase.GetCurrentMethod().MakeComCallAsync(this,
				(TypedId[] ids, DateTime? d, string[] codes, AgencyCode? ra, UsingTypePriority ut, AggTypeMany at, string[] roles, int sc, int? depth, GuarantorFilter gf, FreezingType? ft, bool expected, bool two, string list) => _provider.GetRatingAggByRoleForSecurityAsync(ids, d, codes, ra, ut, at, roles, sc, depth, gf, false, ft, expected, two, list),
				securityTypedIds, date, ratingCodes, priorityRA, usingType, aggType, roleCodes, scaleCode, depthInMonths, guarantorFilter, freezingType, useExpectedRating, atLeastTwoRA, ratingList).GetTableResult().WithoutColumns(_excludeFields);

		/// <summary>
		/// instrumentTypedId and a concrete DateTime are required; bondRatings, companyRatings and
		/// roles may be left out.
		/// </summary>
		[Description("Загружает рейтинги инструмента и связанных с ним компаний")]
		public ITableResult GetSecurityRatings(object instrumentTypedId, DateTime date, [Optional, DefaultParameterValue(null)] object bondRatings, [Optional, DefaultParameterValue(null)] object companyRatings, [Optional, DefaultParameterValue(null)] object roles)
			=> MethodBase.GetCurrentMethod().MakeComCallAsync(this, _provider.GetSecurityRatingsAsync, instrumentTypedId, date, bondRatings, companyRatings, roles).GetTableResult();

		/// <summary>
		/// Served by _ratingsProvider with no arguments.
		/// </summary>
		[Description("Возвращает список рейтингов")]
		public ITableResult GetRatings()
			=> MethodBase.GetCurrentMethod().MakeComCallAsync(this, _ratingsProvider.GetRatingsExAsync).GetTableResult();

		/// <summary>
		/// ratings is a string that may be left out.
		/// </summary>
		[Description("Возвращает рейтинги компании на указанную дату")]
		public ITableResult GetCompanyRatings(object companyTypedId, DateTime date, [Optional, DefaultParameterValue(null)] string ratings)
			=> MethodBase.GetCurrentMethod().MakeComCallAsync(this, _provider.GetCompanyRatingsAsync, companyTypedId, date, ratings).GetTableResult();

		/// <summary>
		/// The lambda types companyIds as TypedId[] and keeps date and filter as DateTime and
		/// string.
		/// </summary>
		[Description("Возвращает таблицу с данными по уровням рейтингов на заданную дату по одной или нескольким компаниям")]
		public ITableResult GetCompanyRatingsTable(object companyIds, DateTime date, [Optional, DefaultParameterValue(null)] string filter)
			=> MethodBase.GetCurrentMethod().MakeComCallAsync(this,
				(TypedId[] ids, DateTime d, string f) => _provider.GetCompanyRatingsTableAsync(ids, d, f),
				companyIds, date, filter).GetTableResult();

		/// <summary>
		/// Wrapped in a lambda so that GetAggregationListsAsync is called with no arguments.
		/// </summary>
		[Description("Возвращает списки рейтингов")]
		public ITableResult GetAggregationLists()
			=> MethodBase.GetCurrentMethod().MakeComCallAsync(this, () => _provider.GetAggregationListsAsync()).GetTableResult();

		/// <summary>
		/// id is required and date may be left out.
		/// </summary>
		[Description("Возвращает рейтинги, включенные в заданный список")]
		public ITableResult GetAggregationList(object id, [Optional, DefaultParameterValue(null)] object date)
			=> MethodBase.GetCurrentMethod().MakeComCallAsync(this, _provider.GetAggregationListAsync, id, date).GetTableResult();

		[Description("Возвращает соотношения рейтинговых шкал RU и BIG3")]
		public ITableResult GetScaleRatios()
			=> MethodBase.GetCurrentMethod().MakeComCallAsync(this, _provider.GetScaleRatiosAsync).GetTableResult();

		/// <summary>
		/// Looks up a single ratio by id; date may be left out.
		/// </summary>
		[Description("Возвращает соотношения рейтинговых шкал RU и BIG3 по id соотношения на заданную дату")]
		public ITableResult GetScaleRatio(object id, [Optional, DefaultParameterValue(null)] object date)
			=> MethodBase.GetCurrentMethod().MakeComCallAsync(this, _provider.GetScaleRatioAsync, id, date).GetTableResult();

		[Description("Возвращает список рейтинговых шкал")]
		public ITableResult GetScales()
			=> MethodBase.GetCurrentMethod().MakeComCallAsync(this, _provider.GetScalesAsync).GetTableResult();

		/// <summary>
		/// date may be left out, and the call helper then receives null.
		/// </summary>
		[Description("Возвращает список значений рейтингов")]
		public ITableResult GetScaleValues([Optional, DefaultParameterValue(null)] object date)
			=> MethodBase.GetCurrentMethod().MakeComCallAsync(this, _provider.GetScaleValuesAsync, date).GetTableResult();

		/// <summary>
		/// Served by _ratingsProvider; dateFrom is required, while dateTo and ratings may be left
		/// out.
		/// </summary>
		[Description("Возвращает историю рейтингов компаний между двумя датами")]
		public ITableResult GetCompanyRatingsHistory(object companiesTypedIds, object dateFrom, [Optional, DefaultParameterValue(null)] object dateTo, [Optional, DefaultParameterValue(null)] object ratings)
			=> MethodBase.GetCurrentMethod().MakeComCallAsync(this, _ratingsProvider.GetCompanyRatingsHistoryAsync, companiesTypedIds, dateFrom, dateTo, ratings).GetTableResult();
	}
}
