/*
 * COM-visible contract returning holiday tables for one organisation or one country, where both
 * date bounds are optional objects defaulting to null.
 */
using RennoTra.Common;
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace RennoTra
{
    [ComVisible(true)]
    [Guid("66F7F088-F460-4CA3-AF3F-4C8C611523D7")]
    public interface IHolidayComApi
    {
        ITemplatesTelemetry TemplatesTelemetry { get; }

        [Description("Возвращает выходные дни указанной организации")]
        ITableResult GetCompanyHolidays(object companyTypedId, object dateFrom = null, object dateTo = null);

        /// <summary>
        /// onlyBannerDays applies only to the country query and is off unless passed.
        /// </summary>
        [Description("Возвращает выходные дни указанной страны")]
        ITableResult GetCountryHolidays(object countryTypedId, object dateFrom = null, object dateTo = null, bool onlyBannerDays = false);
    }
}
