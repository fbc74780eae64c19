using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Runtime.Versioning;
using RennoTra.Common;
using RennoTra.Models;
using Newtonsoft.Json.Linq;

namespace RennoTra
{
    /// <summary>
    /// The Guid fixes this interface's COM identity. Clients that were compiled or registered
    /// against it find the interface by this value, so changing it breaks them until they are
    /// re-registered. ComVisible exposes the interface to COM callers such as VBA. COM binds
    /// members by their position in the declaration, so add new methods at the end instead of
    /// inserting or reordering them. Many parameters are typed object so that one argument can take
    /// a cell value, a range or an omitted argument. The Optional and DefaultParameterValue
    /// attributes are what let COM callers leave trailing arguments out.
    /// </summary>
    [Guid("BB2C16EA-1475-4DFD-A1CB-C3FEFADDBD0C")]
    [ComVisible(true)]
    public interface IRatingComApi
    {
        /// <summary>
        /// TemplatesTelemetry is declared first in every COM interface of this add-in. Moving it
        /// would shift the position of every method below it.
        /// </summary>
        ITemplatesTelemetry TemplatesTelemetry { get; }

        /// <summary>Получить итоги изменения рейтинга компаний/инструментов за период</summary>
        [Description("Возвращает рейтинговые события за период")]
        ITableResult RatingActions(object dateFrom, object dateTo = null, int sort = 1, int ratingObjType = 0, bool including_gov_org = true, string ratingFilter = null, object fintoolCodes = null, object companyCodes = null);

        /// <summary>Перевод буквенного кода в цифровое значение</summary>
        [Description("Переводит буквенное значение рейтинга в числовое")]
        int GetRatingLevel(int ratingId, string ratingValue, object date = null);

        /// <summary>Возвращает агрегированные значения рейтингов для компаний на заданную дату с агрегацией по агентствам RU, BIG3</summary>
        [Description("Возвращает агрегированные по агентствам RU и BIG3 рейтинги компаний")]
        ITableResult GetCompanyAggRatingsByAgency(object companyTypedIds, [Optional, DefaultParameterValue(null)] object date, [Optional, DefaultParameterValue(null)] object ratingCodes, [Optional, DefaultParameterValue(0)] object aggType, [Optional, DefaultParameterValue(3)] int scaleCode, [Optional, DefaultParameterValue(null)] object freezingType, [Optional, DefaultParameterValue("1")] object ratingList);

        /// <summary>Возвращает на заданную дату агрегированные значения рейтингов по выпускам</summary>
        [Description("Возвращает агрегированные по агентствам RU и BIG3 рейтинги указанных инструментов")]
        ITableResult GetSecurityAggRatingsByAgency(object securityTypedIds, [Optional, DefaultParameterValue(null)] object date, [Optional, DefaultParameterValue(null)] object ratingCodes, [Optional, DefaultParameterValue(0)] object aggType, [Optional, DefaultParameterValue(false)] bool useExpectedRatings, [Optional, DefaultParameterValue(3)] int scaleCode, [Optional, DefaultParameterValue(null)] object freezingType, [Optional, DefaultParameterValue("1")] object ratingList);

        /// <summary>Возвращает на заданную дату агрегированные значения рейтингов для компаний</summary>
        [Description("Возвращает агрегированные рейтинги компаний")]
        ITableResult RatingAggCompany(object companyTypedIds, [Optional, DefaultParameterValue(null)] object date, [Optional, DefaultParameterValue(null)] object ratingCodes, [Optional, DefaultParameterValue(null)] string priorityRA, [Optional, DefaultParameterValue(0)] object usingType, [Optional, DefaultParameterValue(0)] object aggType, int scaleCode = 3, int depthInMonths = 0, object freezingType = null, bool atLeastTwoRA = false, string ratingList = "1");

        /// <summary>Возвращает на заданную дату агрегированные значения рейтингов для инструментов</summary>
        [Description("Возвращает агрегированные рейтинги инструментов")]
        ITableResult RatingAggSecurity(object securityTypedIds, [Optional, DefaultParameterValue(null)] object date, [Optional, DefaultParameterValue(null)] object ratingCodes, [Optional, DefaultParameterValue(null)] object priorityRA, [Optional, DefaultParameterValue(0)] object usingType, [Optional, DefaultParameterValue(0)] object aggType, int scaleCode = 3, int depthInMonths = 0, object freezingType = null, bool useExpectedRatings = false, bool atLeastTwoRA = false, string ratingList = "1");

        /// <summary>Возвращает на заданную дату агрегированные значения рейтингов для инструментов с учетом ролей</summary>
        [Description("Возвращает агрегированные рейтинги инструментов")]
        ITableResult RatingAggRoleForSecurity(object securityTypedIds, [Optional, DefaultParameterValue(null)] object date, [Optional, DefaultParameterValue(null)] object ratingCodes, [Optional, DefaultParameterValue(null)] string priorityRA, [Optional, DefaultParameterValue(0)] object usingType, [Optional, DefaultParameterValue(0)] object aggType, [Optional, DefaultParameterValue("I,G")] string roleCodes, [Optional, DefaultParameterValue(3)] int scaleCode, [Optional, DefaultParameterValue(0)] int depthInMonths, [Optional, DefaultParameterValue(0)] object guarantorFilter, object freezingType = null, bool useExpectedRating = false, bool atLeastTwoRA = false, string ratingList = "1");

        /// <summary>Загружает рейтинги инструмента и связанных с ним компаний на указанную дату</summary>
        [Description("Загружает рейтинги инструмента и связанных с ним компаний")]
        ITableResult GetSecurityRatings(object instrumentTypedId, DateTime date, [Optional, DefaultParameterValue(null)] object bondRatings, [Optional, DefaultParameterValue(null)] object companyRatings, [Optional, DefaultParameterValue(null)] object roles);

        /// <summary>Получить список рейтингов</summary>
        [Description("Возвращает список рейтингов")]
        ITableResult GetRatings();

        /// <summary>Загружает данные по рейтингам компаний на дату</summary>
        [Description("Возвращает рейтинги компании на указанную дату")]
        ITableResult GetCompanyRatings(object companyTypedId, DateTime date, [Optional, DefaultParameterValue(null)] string ratings);

        /// <summary>Получить таблицу с данными по уровням рейтингов по компаниям на дату</summary>
        [Description("Возвращает таблицу с данными по уровням рейтингов на заданную дату по одной или нескольким компаниям")]
        ITableResult GetCompanyRatingsTable(object companyIds, DateTime date, [Optional, DefaultParameterValue(null)] string filter);

        /// <summary>Возвращает список списков рейтингов ratinglist</summary>
        [Description("Возвращает списки рейтингов")]
        ITableResult GetAggregationLists();

        /// <summary>Возвращает значения рейтингов в списке ratinglist</summary>
        [Description("Возвращает рейтинги, включенные в заданный список")]
        ITableResult GetAggregationList(object id, [Optional, DefaultParameterValue(null)] object date);

        /// <summary>Возвращает соотношения рейтинговых шкал RU и BIG3</summary>
        [Description("Возвращает соотношения рейтинговых шкал RU и BIG3")]
        ITableResult GetScaleRatios();

        /// <summary>Возвращает соотношения рейтинговых шкал RU и BIG3 по id соотношения на заданную дату</summary>
        [Description("Возвращает соотношения рейтинговых шкал RU и BIG3 по id соотношения на заданную дату")]
        ITableResult GetScaleRatio(object id, [Optional, DefaultParameterValue(null)] object date);

        /// <summary>Возвращает список рейтинговых шкал</summary>
        [Description("Возвращает список рейтинговых шкал")]
        ITableResult GetScales();

        /// <summary>Возвращает список значений рейтингов</summary>
        [Description("Возвращает список значений рейтингов")]
        ITableResult GetScaleValues([Optional, DefaultParameterValue(null)] object date);

        /// <summary>Возвращает историю рейтингов компаний</summary>
        [Description("Возвращает историю рейтингов компаний между двумя датами")]
        ITableResult GetCompanyRatingsHistory(object companiesTypedIds, object dateFrom, [Optional, DefaultParameterValue(null)] object dateTo, [Optional, DefaultParameterValue(null)] object ratings);
    }
}
