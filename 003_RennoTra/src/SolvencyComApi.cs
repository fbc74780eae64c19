/*
 * Exposes counterparty, licence, rating-scale and aggregated-rating requests to COM. Each method
 * passes its metadata, this instance, an async method of the provider resolved from Container and
 * its raw arguments to MakeComCallAsync, then converts the outcome with GetTableResult. The
 * GetRatingAgg…V2 methods take ratingListId and atLeastTwoRA instead of the useReinsurerRatings
 * flag. Several methods default scaleRatioId to 2 and ratingListId to 5, numbers forwarded
 * unchanged.
 */
using System;
using System.ComponentModel;
using System.Reflection;
using System.Runtime.InteropServices;

using RennoTra.Common;
using RennoTra.Helpers;
using RennoTra.Models;
using RennoTra.Providers;

using BridaZo.Common;

namespace RennoTra
{
    /// <summary>
    /// With ClassInterfaceType.None no class interface is generated, so COM clients reach these
    /// members through ISolvencyComApi.
    /// </summary>
    [Description("Предоставляет доступ к методам контроллера Solvency")]
    [Guid("F7AEE320-A883-474B-A316-948665C2EB46")]
    [ClassInterface(ClassInterfaceType.None)]
    [ComVisible(true)]
    public class SolvencyComApi : BaseComApi, ISolvencyComApi
    {
        /// <summary>
        /// Resolved from Container once per instance; every method in the class uses it.
        /// </summary>
        private readonly ISolvencyProvider _provider = Container.Resolve<ISolvencyProvider>();

        /// <summary>
        /// filter is an optional string, null when omitted; codes goes through as the raw COM
        /// value.
        /// </summary>
        [Description("Возвращает описание контрагентов")]
        public ITableResult GetCounterparty(object codes, [Optional, DefaultParameterValue(null)] string filter)
            => MethodBase.GetCurrentMethod().MakeComCallAsync(this, _provider.GetCounterpartyAsync, codes, filter).GetTableResult();

        /// <summary>
        /// date and filter are both optional; the provider receives codes, date and filter in that
        /// order.
        /// </summary>
        [Description("Возвращает описания лицензий контрагентов")]
        public ITableResult GetLicenses(object codes, [Optional, DefaultParameterValue(null)] object date, [Optional, DefaultParameterValue(null)] string filter)
            => MethodBase.GetCurrentMethod().MakeComCallAsync(this, _provider.GetLicensesAsync, codes, date, filter).GetTableResult();

        /// <summary>
        /// useReinsurerRatings is required and sits between codes and the optional values.
        /// scaleRatioId defaults to 2 and freezingType to null.
        /// </summary>
        [Description("Возвращает агрегированные рейтинги компаний")]
        public ITableResult GetRatingAggCompany(object codes, bool useReinsurerRatings, [Optional, DefaultParameterValue(null)] object date, [Optional, DefaultParameterValue(2)] int scaleRatioId, [Optional, DefaultParameterValue(null)] object freezingType)
            => MethodBase.GetCurrentMethod().MakeComCallAsync(this, _provider.GetRatingAggCompanyAsync, codes, useReinsurerRatings, date, scaleRatioId, freezingType).GetTableResult();

        /// <summary>
        /// Same arguments as GetRatingAggCompany plus useExpectedRatings, a plain C# default of
        /// false placed last.
        /// </summary>
        [Description("Возвращает агрегированные рейтинги инструментов")]
        public ITableResult GetRatingAggSecurity(object codes, bool useReinsurerRatings, [Optional, DefaultParameterValue(null)] object date, [Optional, DefaultParameterValue(2)] int scaleRatioId, [Optional, DefaultParameterValue(null)] object freezingType, bool useExpectedRatings = false)
            => MethodBase.GetCurrentMethod().MakeComCallAsync(this, _provider.GetRatingAggSecurityAsync, codes, useReinsurerRatings, date, scaleRatioId, freezingType, useExpectedRatings).GetTableResult();

        /// <summary>
        /// Same arguments as GetRatingAggCompany, sent to the by-role provider method.
        /// </summary>
        [Description("Возвращает агрегированные рейтинги инструментов по ролям организаторов выпуска")]
        public ITableResult GetRatingAggSecurityByRole(object codes, bool useReinsurerRatings, [Optional, DefaultParameterValue(null)] object date, [Optional, DefaultParameterValue(2)] int scaleRatioId, [Optional, DefaultParameterValue(null)] object freezingType)
            => MethodBase.GetCurrentMethod().MakeComCallAsync(this, _provider.GetRatingAggSecurityByRoleAsync, codes, useReinsurerRatings, date, scaleRatioId, freezingType).GetTableResult();

        /// <summary>
        /// Both arguments are optional; omitting them passes null for date and filter.
        /// </summary>
        [Description("Возвращает список рейтинговых шкал")]
        public ITableResult GetRatingScales([Optional, DefaultParameterValue(null)] object date, [Optional, DefaultParameterValue(null)] string filter)
            => MethodBase.GetCurrentMethod().MakeComCallAsync(this, _provider.GetRatingScalesAsync, date, filter).GetTableResult();

        /// <summary>
        /// Same arguments as GetRatingScales, sent to the scale-values method.
        /// </summary>
        [Description("Возвращает значения рейтинговых шкал")]
        public ITableResult GetRatingScaleValues([Optional, DefaultParameterValue(null)] object date, [Optional, DefaultParameterValue(null)] string filter)
            => MethodBase.GetCurrentMethod().MakeComCallAsync(this, _provider.GetRatingScaleValuesAsync, date, filter).GetTableResult();

        /// <summary>
        /// aggDir is an object defaulting to a boxed 0 rather than an int, so the raw COM value is
        /// passed as received.
        /// </summary>
        [Description("Возвращает агрегированные рейтинги компаний по агентствам в целях подготовки отчетности страховых компаний")]
        public ITableResult GetCompanyAggRatingsByAgency(object companyTypedIds, [Optional, DefaultParameterValue(null)] object date, [Optional, DefaultParameterValue(null)] object ratingCodes, [Optional, DefaultParameterValue(0)] object aggDir)
            => MethodBase.GetCurrentMethod().MakeComCallAsync(this, _provider.GetCompanyAggRatingsByAgencyAsync, companyTypedIds, date, ratingCodes, aggDir).GetTableResult();

        /// <summary>
        /// Adds useExpectedRatings after aggDir; the other arguments match the company variant.
        /// </summary>
        [Description("Возвращает агрегированные рейтинги инструментов по агентствам в целях подготовки отчетности страховых компаний")]
        public ITableResult GetSecurityAggRatingsByAgency(object securityTypedIds, [Optional, DefaultParameterValue(null)] object date, [Optional, DefaultParameterValue(null)] object ratingCodes, [Optional, DefaultParameterValue(0)] object aggDir, bool useExpectedRatings = false)
            => MethodBase.GetCurrentMethod().MakeComCallAsync(this, _provider.GetSecurityAggRatingsByAgencyAsync, securityTypedIds, date, ratingCodes, aggDir, useExpectedRatings).GetTableResult();

        /// <summary>
        /// ratingListId and scaleRatioId are objects defaulting to 5 and 2. atLeastTwoRA and
        /// freezingType use plain C# defaults of false and null.
        /// </summary>
        [Description("Возвращает агрегированные рейтинги компаний")]
        public ITableResult GetRatingAggCompanyV2(object companyTypedIds, [Optional, DefaultParameterValue(null)] object date, [Optional, DefaultParameterValue(5)] object ratingListId, [Optional, DefaultParameterValue(2)] object scaleRatioId, bool atLeastTwoRA = false, object freezingType = null)
            => MethodBase.GetCurrentMethod().MakeComCallAsync(this, _provider.GetRatingAggCompanyV2Async, companyTypedIds, date, ratingListId, scaleRatioId, atLeastTwoRA, freezingType).GetTableResult();

        /// <summary>
        /// Extends the arguments of GetRatingAggCompanyV2 with useExpectedRatings at the end.
        /// </summary>
        [Description("Возвращает агрегированные рейтинги инструментов")]
        public ITableResult GetRatingAggSecurityV2(object instrumentTypedIds, [Optional, DefaultParameterValue(null)] object date, [Optional, DefaultParameterValue(5)] object ratingListId, [Optional, DefaultParameterValue(2)] object scaleRatioId, bool atLeastTwoRA = false, object freezingType = null, bool useExpectedRatings = false)
            => MethodBase.GetCurrentMethod().MakeComCallAsync(this, _provider.GetRatingAggSecurityV2Async, instrumentTypedIds, date, ratingListId, scaleRatioId, atLeastTwoRA, freezingType, useExpectedRatings).GetTableResult();

        /// <summary>
        /// Same arguments as GetRatingAggCompanyV2, sent to the by-role provider method.
        /// </summary>
        [Description("Возвращает агрегированные рейтинги инструментов по ролям организаторов выпуска")]
        public ITableResult GetRatingAggSecurityByRoleV2(object instrumentTypedIds, [Optional, DefaultParameterValue(null)] object date, [Optional, DefaultParameterValue(5)] object ratingListId, [Optional, DefaultParameterValue(2)] object scaleRatioId, bool atLeastTwoRA = false, object freezingType = null)
            => MethodBase.GetCurrentMethod().MakeComCallAsync(this, _provider.GetRatingAggSecurityByRoleV2Async, instrumentTypedIds, date, ratingListId, scaleRatioId, atLeastTwoRA, freezingType).GetTableResult();

        /// <summary>
        /// aggType, defaulting to a boxed 0, comes right after date and ahead of ratingCodes.
        /// </summary>
        [Description("Возвращает агрегированные рейтинги компаний по агентствам в целях подготовки отчетности страховых компаний")]
        public ITableResult GetCompanyAggRatingsByAgencyV2(object companyTypedIds, [Optional, DefaultParameterValue(null)] object date, [Optional, DefaultParameterValue(0)] object aggType, [Optional, DefaultParameterValue(null)] object ratingCodes, [Optional, DefaultParameterValue(5)] object ratingListId, [Optional, DefaultParameterValue(2)] object scaleRatioId, object freezingType = null)
            => MethodBase.GetCurrentMethod().MakeComCallAsync(this, _provider.GetCompanyAggRatingsByAgencyV2Async, companyTypedIds, date, aggType, ratingCodes, ratingListId, scaleRatioId, freezingType).GetTableResult();

        /// <summary>
        /// Here useExpectedRatings sits between ratingListId and scaleRatioId, whereas
        /// GetRatingAggSecurityV2 puts it last. Positional COM callers must follow this order, and
        /// the provider receives the same order.
        /// </summary>
        [Description("Возвращает агрегированные рейтинги инструментов по агентствам в целях подготовки отчетности страховых компаний")]
        public ITableResult GetSecurityAggRatingsByAgencyV2(object securityTypedIds, [Optional, DefaultParameterValue(null)] object date, [Optional, DefaultParameterValue(0)] object aggType, [Optional, DefaultParameterValue(null)] object ratingCodes, [Optional, DefaultParameterValue(5)] object ratingListId, [Optional, DefaultParameterValue(false)] bool useExpectedRatings, [Optional, DefaultParameterValue(2)] object scaleRatioId, object freezingType = null)
            => MethodBase.GetCurrentMethod().MakeComCallAsync(this, _provider.GetSecurityAggRatingsByAgencyV2Async, securityTypedIds, date, aggType, ratingCodes, ratingListId, useExpectedRatings, scaleRatioId, freezingType).GetTableResult();

        /// <summary>
        /// Takes no arguments; only the metadata and this instance go to MakeComCallAsync with the
        /// provider method.
        /// </summary>
        [Description("Возвращает списки рейтингов")]
        public ITableResult GetAggregationLists()
            => MethodBase.GetCurrentMethod().MakeComCallAsync(this, _provider.GetAggregationListsAsync).GetTableResult();
    }
}
