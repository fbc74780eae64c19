using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using RennoTra.Common;
using System.Runtime.Versioning;
using Newtonsoft.Json.Linq;

namespace RennoTra
{
    /// <summary>Интерфейс COM-обертки над функциями BridaZoApi, обслуживающими расчет M1 M2</summary>
    [Guid("8DA7BAAB-A294-4AB4-90B6-B3F8088866F5")]
    [ComVisible(true)]
    public interface ISolvencyComApi
    {
        /// <summary>
        /// TemplatesTelemetry is the leading member. The V2 methods sit after their older
        /// counterparts so that the older slots keep their positions. Their parameters are ordered
        /// differently, with aggType placed before ratingCodes. Positional callers must therefore
        /// follow each method's own signature.
        /// </summary>
        ITemplatesTelemetry TemplatesTelemetry { get; }

        /// <summary>Возвращает описания контрагентов</summary>
        [Description("Возвращает описание контрагентов")]
        ITableResult GetCounterparty(object codes, [Optional, DefaultParameterValue(null)] string filter);

        /// <summary>Возвращает описания лицензий контрагентов</summary>
        [Description("Возвращает описания лицензий контрагентов")]
        ITableResult GetLicenses(object codes, [Optional, DefaultParameterValue(null)] object date, [Optional, DefaultParameterValue(null)] string filter);

        /// <summary>Возвращает агрегированные значения рейтингов для компаний указанного пересчетными методиками ratioscales в одном направлении direction на заданную дату</summary>
        [Description("Возвращает агрегированные рейтинги компаний")]
        ITableResult GetRatingAggCompany(object codes, bool useReinsurerRatings, [Optional, DefaultParameterValue(null)] object date, [Optional, DefaultParameterValue(2)] int scaleRatioId, [Optional, DefaultParameterValue(null)] object freezingType);

        /// <summary>Возвращает значения рейтингов c агрегацией для компаний указанного пересчетными методиками ratioscales в одном направлении direction на заданную дату</summary>
        [Description("Возвращает агрегированные рейтинги инструментов")]
        ITableResult GetRatingAggSecurity(object codes, bool useReinsurerRatings, [Optional, DefaultParameterValue(null)] object date, [Optional, DefaultParameterValue(2)] int scaleRatioId, [Optional, DefaultParameterValue(null)] object freezingType, bool useExpectedRatings = false);

        /// <summary>Возвращает значения рейтингов c агрегацией по роли для компаний указанного пересчетными методиками ratioscales в одном направлении direction на заданную дату</summary>
        [Description("Возвращает агрегированные рейтинги инструментов по ролям организаторов выпуска")]
        ITableResult GetRatingAggSecurityByRole(object codes, bool useReinsurerRatings, [Optional, DefaultParameterValue(null)] object date, [Optional, DefaultParameterValue(2)] int scaleRatioId, [Optional, DefaultParameterValue(null)] object freezingType);

        /// <summary>Возвращает наиболее актуальную информацию о рейтинговых шкалах</summary>
        [Description("Возвращает список рейтинговых шкал")]
        ITableResult GetRatingScales([Optional, DefaultParameterValue(null)] object date, [Optional, DefaultParameterValue(null)] string filter);

        /// <summary>Возвращает значения рейтинговых шкал</summary>
        [Description("Возвращает значения рейтинговых шкал")]
        ITableResult GetRatingScaleValues([Optional, DefaultParameterValue(null)] object date, [Optional, DefaultParameterValue(null)] string filter);

        /// <summary>Возвращает agg_dir рейтинги для компаний в указанном агентстве isobsolete = False на начало года</summary>
        [Description("Возвращает агрегированные рейтинги компаний по агентствам в целях подготовки отчетности страховых компаний")]
        ITableResult GetCompanyAggRatingsByAgency(object companyTypedIds, [Optional, DefaultParameterValue(null)] object date, [Optional, DefaultParameterValue(null)] object ratingCodes, [Optional, DefaultParameterValue(0)] object aggDir);

        /// <summary>Возвращает agg_dir рейтинги для компаний в указанном агентстве isobsolete = False на начало года</summary>
        [Description("Возвращает агрегированные рейтинги инструментов по агентствам в целях подготовки отчетности страховых компаний")]
        ITableResult GetSecurityAggRatingsByAgency(object securityTypedIds, [Optional, DefaultParameterValue(null)] object date, [Optional, DefaultParameterValue(null)] object ratingCodes, [Optional, DefaultParameterValue(0)] object aggDir, bool useExpectedRatings = false);

        /// <summary>Возвращает agg_dir рейтинги для компаний в указанном агентстве isobsolete = False на начало года</summary>
        [Description("Возвращает агрегированные рейтинги компаний")]
        ITableResult GetRatingAggCompanyV2(object companyTypedIds, [Optional, DefaultParameterValue(null)] object date, [Optional, DefaultParameterValue(5)] object ratingListId, [Optional, DefaultParameterValue(2)] object scaleRatioId, bool atLeastTwoRA = false, object freezingType = null);

        /// <summary>Возвращает agg_dir рейтинги для компаний в указанном агентстве isobsolete = False на начало года</summary>
        [Description("Возвращает агрегированные рейтинги инструментов")]
        ITableResult GetRatingAggSecurityV2(object instrumentTypedIds, [Optional, DefaultParameterValue(null)] object date, [Optional, DefaultParameterValue(5)] object ratingListId, [Optional, DefaultParameterValue(2)] object scaleRatioId, bool atLeastTwoRA = false, object freezingType = null, bool useExpectedRatings = false);

        /// <summary>Возвращает agg_dir рейтинги для инструментов по ролям в указанном агентстве isobsolete направлении direction на начало года</summary>
        [Description("Возвращает агрегированные рейтинги инструментов по ролям организаторов выпуска")]
        ITableResult GetRatingAggSecurityByRoleV2(object instrumentTypedIds, [Optional, DefaultParameterValue(null)] object date, [Optional, DefaultParameterValue(5)] object ratingListId, [Optional, DefaultParameterValue(2)] object scaleRatioId, bool atLeastTwoRA = false, object freezingType = null);

        /// <summary>Возвращает agg_dir рейтинги для компаний в указанном агентстве isobsolete = False на начало года</summary>
        [Description("Возвращает агрегированные рейтинги компаний по агентствам в целях подготовки отчетности страховых компаний")]
        ITableResult GetCompanyAggRatingsByAgencyV2(object companyTypedIds, [Optional, DefaultParameterValue(null)] object date, [Optional, DefaultParameterValue(0)] object aggType, [Optional, DefaultParameterValue(null)] object ratingCodes, [Optional, DefaultParameterValue(5)] object ratingListId, [Optional, DefaultParameterValue(2)] object scaleRatioId, object freezingType = null);

        /// <summary>Возвращает agg_dir рейтинги для компаний в указанном агентстве isobsolete = False на начало года</summary>
        [Description("Возвращает агрегированные рейтинги инструментов по агентствам в целях подготовки отчетности страховых компаний")]
        ITableResult GetSecurityAggRatingsByAgencyV2(object securityTypedIds, [Optional, DefaultParameterValue(null)] object date, [Optional, DefaultParameterValue(0)] object aggType, [Optional, DefaultParameterValue(null)] object ratingCodes, [Optional, DefaultParameterValue(5)] object ratingListId, [Optional, DefaultParameterValue(false)] bool useExpectedRatings, [Optional, DefaultParameterValue(2)] object scaleRatioId, object freezingType = null);

        /// <summary>Возвращает список списков рейтингов ratinglist</summary>
        [Description("Возвращает списки рейтингов")]
        ITableResult GetAggregationLists();
    }
}
