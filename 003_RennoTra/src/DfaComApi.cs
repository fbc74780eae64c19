/*
 * Gives COM clients access to DFA data: classification, common data, codes, calendars, defaults,
 * placements, floater rules, role links and emission documents. Every method follows one path. It
 * hands its own reflection metadata, this instance, a provider method group and its arguments to
 * MakeComCallAsync, then converts the outcome with GetTableResult. The resolved provider is the
 * only state, and all calls on an instance share it.
 */
using RennoTra.Models;
using RennoTra.Providers;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System;
using System.Reflection;
using RennoTra.Common;
using RennoTra.Helpers;

namespace RennoTra
{
    /// <summary>
    /// КОМ-API, связанное с запросами в DFA.
    /// </summary>
    [Description("Предоставляет доступ к методам контроллера Dfa")]
    [Guid("05181bb3-ec87-4d8f-9d32-dcb8de542e9e")]
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    public class DfaComApi : BaseComApi, IDfaComApi
    {
        /// <summary>
        /// Resolved once, when the instance is constructed. With ClassInterfaceType.None, COM
        /// callers reach these members only through IDfaComApi.
        /// </summary>
        private readonly IDfaProvider _provider = Container.Resolve<IDfaProvider>();

        /// <summary>
        /// Takes no arguments, so only the provider method group is forwarded.
        /// </summary>
        [Description("Возвращает классификацию выпуска ЦФА")]
        public ITableResult GetClassification()
            => MethodBase.GetCurrentMethod().MakeComCallAsync(this, _provider.GetClassificationAsync).GetTableResult();

        /// <summary>
        /// typeIds has no Optional attribute, so COM callers must supply it. As an object parameter
        /// it can carry any variant value, and this method passes it on unchanged.
        /// </summary>
        [Description("Возвращает общие данные по выпускам ЦФА")]
        public ITableResult GetCommonData(object typeIds)
            => MethodBase.GetCurrentMethod().MakeComCallAsync(this, _provider.GetCommonDataAsync, typeIds).GetTableResult();

        /// <summary>
        /// Both dates are typed object rather than DateTime, so an omitted bound reaches
        /// GetFintoolClassificationCodesAsync as null.
        /// </summary>
        [Description("Возвращает коды ЦФА, действующие в указанном промежутке времени")]
        public ITableResult GetFintoolClassificationCodes([Optional] [DefaultParameterValue(null)] object dateFrom, [Optional] [DefaultParameterValue(null)] object dateTo)
            => MethodBase.GetCurrentMethod().MakeComCallAsync(this, _provider.GetFintoolClassificationCodesAsync, dateFrom, dateTo).GetTableResult();

        /// <summary>
        /// Only instrumentTypedIds is required. The arguments are forwarded in declaration order,
        /// which must match the parameters of GetCalendarAsync. When isShowDefault is omitted it
        /// becomes false.
        /// </summary>
        [Description("Возвращает календарь событий")]
        public ITableResult GetCalendar(object instrumentTypedIds, [Optional] [DefaultParameterValue(null)] object eventTypes, [Optional] [DefaultParameterValue(null)] object dateFrom, [Optional] [DefaultParameterValue(null)] object dateTo, [Optional] [DefaultParameterValue(false)] bool isShowDefault)
            => MethodBase.GetCurrentMethod().MakeComCallAsync(this, _provider.GetCalendarAsync, instrumentTypedIds, eventTypes, dateFrom, dateTo, isShowDefault).GetTableResult();

        [Description("Возвращает данные по дефолтам ЦФА")]
        public ITableResult GetDefaultEvents([Optional] [DefaultParameterValue(null)] object instrumentTypedIds, [Optional] [DefaultParameterValue(null)] object dateFrom, [Optional] [DefaultParameterValue(null)] object dateTo)
            => MethodBase.GetCurrentMethod().MakeComCallAsync(this, _provider.GetDefaultEventsAsync, instrumentTypedIds, dateFrom, dateTo).GetTableResult();

        /// <summary>
        /// Unlike the other date parameters here, dateFrom is a required DateTime, so the caller
        /// must pass a real date, while an omitted dateTo arrives as null.
        /// </summary>
        [Description("Возвращает данные по первичным размещениям")]
        public ITableResult GetAuctionData(DateTime dateFrom, [Optional] [DefaultParameterValue(null)] object dateTo)
            => MethodBase.GetCurrentMethod().MakeComCallAsync(this, _provider.GetAuctionDataAsync, dateFrom, dateTo).GetTableResult();

        /// <summary>
        /// When showFuturePeriods is omitted it falls back to false, and an omitted date arrives as
        /// null.
        /// </summary>
        [Description("Получить описание правил расчета ставок для ЦФА с плавающей купонной ставкой")]
        public ITableResult GetFloaterData(object instrumentTypedIds, [Optional] [DefaultParameterValue(null)] object date, [Optional] [DefaultParameterValue(false)] bool showFuturePeriods)
            => MethodBase.GetCurrentMethod().MakeComCallAsync(this, _provider.GetFloaterDataAsync, instrumentTypedIds, date, showFuturePeriods).GetTableResult();

        /// <summary>
        /// Performs no checking itself: the identifiers go unchanged to the provider's CheckDfaIds
        /// through the same call path.
        /// </summary>
        [Description("Проверяет коды выпусков ЦФА")]
        public ITableResult CheckDfaIds(object instrumentTypedIds)
            => MethodBase.GetCurrentMethod().MakeComCallAsync(this, _provider.CheckDfaIds, instrumentTypedIds).GetTableResult();

        [Description("Возвращает список инструментов ЦФА по заданным компаниям и ролям")]
        public ITableResult GetFintoolByRole(object companyTypedIds, [Optional] [DefaultParameterValue(null)] object roleIds, [Optional] [DefaultParameterValue(null)] object date)
            => MethodBase.GetCurrentMethod().MakeComCallAsync(this, _provider.GetFintoolByRoleAsync, companyTypedIds, roleIds, date).GetTableResult();

        /// <summary>
        /// Mirrors GetFintoolByRole, with instruments as the required list in place of companies.
        /// roleIds and date may be omitted and then arrive as null.
        /// </summary>
        [Description("Возвращает список организаторов ЦФА по заданным инструментам и ролям")]
        public ITableResult GetCompanyByRole(object instrumentTypedIds, [Optional] [DefaultParameterValue(null)] object roleIds, [Optional] [DefaultParameterValue(null)] object date)
            => MethodBase.GetCurrentMethod().MakeComCallAsync(this, _provider.GetCompanyByRoleAsync, instrumentTypedIds, roleIds, date).GetTableResult();

        [Description("Возвращает таблицу документов эмиссии по заданному списку ЦФА")]
        public ITableResult GetEmissionDocs(object instrumentTypedIds)
            => MethodBase.GetCurrentMethod().MakeComCallAsync(this, _provider.GetEmissionDocsAsync, instrumentTypedIds).GetTableResult();
    }
}
