/*
 * Exposes company and country holiday calendars to COM. Both methods forward their raw arguments
 * to the info provider through MakeComCallAsync and return the reply as a table.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using RennoTra.Providers;
using System.Reflection;
using RennoTra.Common;
using RennoTra.Helpers;

namespace RennoTra
{
    [Guid("BA115715-C63E-405D-BE0E-A0BCD3C39AC4"), ComVisible(true), ClassInterface(ClassInterfaceType.None)]
    [Description("Предоставляет доступ к календарям празничных дней")]
    public class HolidayComApi: BaseComApi, IHolidayComApi
    {
        /// <summary>
        /// Unlike the other COM API classes in this code, this one takes its provider from
        /// EfirContainer rather than Container.
        /// </summary>
        private readonly IInfoComProvider _infoComProvider = EfirContainer.Resolve<IInfoComProvider>();

        [Description("Возвращает выходные дни указанной организации")]
        public ITableResult GetCompanyHolidays(object companyTypedId, object dateFrom = null, object dateTo = null)
            => MethodBase.GetCurrentMethod().MakeComCallAsync(this, _infoComProvider.GetCompanyHolidaysAsync, companyTypedId, dateFrom, dateTo).GetTableResult();

        /// <summary>
        /// onlyBannerDays defaults to false, and both dates reach the provider as null when
        /// omitted.
        /// </summary>
        [Description("Возвращает выходные дни указанной страны")]
        public ITableResult GetCountryHolidays(object countryTypedId, object dateFrom = null, object dateTo = null, bool onlyBannerDays = false)
            => MethodBase.GetCurrentMethod().MakeComCallAsync(this, _infoComProvider.GetCountryHolidaysAsync, countryTypedId, dateFrom, dateTo, onlyBannerDays).GetTableResult();
    }
}
