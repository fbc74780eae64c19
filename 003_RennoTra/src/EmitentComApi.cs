/*
 * Exposes issuer-related queries to COM. Each method passes its own reflected method, this
 * instance, the provider's async method and the raw COM arguments to MakeComCallAsync, then turns
 * the outcome into an ITableResult with GetTableResult. The provider is resolved from Container
 * when the instance is created.
 */
using System;
using System.ComponentModel;
using System.Reflection;
using System.Runtime.InteropServices;
using RennoTra.Common;
using RennoTra.Helpers;
using RennoTra.Providers;

namespace RennoTra
{
    [Guid("9860a36d-1a74-11ea-88a1-186024a4f1ba"), ComVisible(true), ClassInterface(ClassInterfaceType.None)]
    [Description("Предоставляет доступ к методам контроллера Emitent")]
    public class EmitentComApi: BaseComApi, IEmitentComApi
    {
        /// <summary>
        /// One provider instance serves every call made on this object.
        /// </summary>
        private readonly IEmitentComProvider _provider = Container.Resolve<IEmitentComProvider>();

        /// <summary>
        /// dateTo is typed object, so COM callers may omit it; it is forwarded as received,
        /// together with the optional filter.
        /// </summary>
        [Description("Возвращает классификацию эмитентов")]
        public ITableResult GetClassification(DateTime dateFrom, object dateTo = null, string filter = null)
            => MethodBase.GetCurrentMethod().MakeComCallAsync(this, _provider.GetClassificationAsync, dateFrom, dateTo, filter).GetTableResult();

        [Description("Возвращает список компаний, поддерживаемых в методах сервиса Emitent")]
        public ITableResult GetCompanies(string filter = null)
            => MethodBase.GetCurrentMethod().MakeComCallAsync(this, _provider.GetCompaniesAsync, filter).GetTableResult();

        /// <summary>
        /// ids is passed as a raw COM value; converting it to what GetEmitentListAsync expects is
        /// left to MakeComCallAsync.
        /// </summary>
        [Description("Получить краткий справочник по эмитентам")]
        public ITableResult GetEmitentList(object ids, string filter = null, bool innAsString = false)
            => MethodBase.GetCurrentMethod().MakeComCallAsync(this, _provider.GetEmitentListAsync, ids, filter, innAsString).GetTableResult();

        [Description("Получить расширенный справочник по эмитентам")]
        public ITableResult GetEmitentListExt(string filter = null, bool innAsString = false)
            => MethodBase.GetCurrentMethod().MakeComCallAsync(this, _provider.GetEmitentListExtAsync, filter, innAsString).GetTableResult();

        /// <summary>
        /// This is a single-code lookup; the code string is forwarded as is.
        /// </summary>
        [Description("Получить краткий справочник по эмитенту")]
        public ITableResult GetEmitentByCode(string code)
            => MethodBase.GetCurrentMethod().MakeComCallAsync(this, _provider.GetEmitentByCodeAsync, code).GetTableResult();

        /// <summary>
        /// The whole code list is forwarded in a single provider call.
        /// </summary>
        [Description("Найти эмитентов по списку кодов (fininstId, ИНН, ОГРН, shortname)")]
        public ITableResult FindEmitents(object codes)
            => MethodBase.GetCurrentMethod().MakeComCallAsync(this, _provider.FindEmitentsAsync, codes).GetTableResult();

        [Description("Возвращает полные описания групп по ID групп")]
        public ITableResult GetCompanyGroupsMembers(object groupIds)
            => MethodBase.GetCurrentMethod().MakeComCallAsync(this, _provider.GetCompanyGroupsMembersAsync, groupIds).GetTableResult();

        /// <summary>
        /// actualOnDate and getLatestOnly are optional; with their defaults the provider receives
        /// null and false.
        /// </summary>
        [Description("Возвращает информацию о принадлежности компаний к группам компаний")]
        public ITableResult GetCompanyGroupsByInclusions(object inns, object actualOnDate = null, bool getLatestOnly = false)
            => MethodBase.GetCurrentMethod().MakeComCallAsync(this, _provider.GetCompanyGroupsByInclusionsAsync, inns, actualOnDate, getLatestOnly).GetTableResult();

        [Description("Возвращает описание деятельности компании, планы и пр.")]
        public ITableResult GetProfile(object codes)
            => MethodBase.GetCurrentMethod().MakeComCallAsync(this, _provider.GetProfileAsync, codes).GetTableResult();

        [Description("Возвращает сведения о банкротстве запрашиваемых компаний")]
        public ITableResult GetBankruptList(object codes, object actualOnDate = null)
            => MethodBase.GetCurrentMethod().MakeComCallAsync(this, _provider.GetBankruptListAsync, codes, actualOnDate).GetTableResult();

        /// <summary>
        /// Unlike the other members, the provider call is wrapped in a lambda whose parameter types
        /// are written out: TypedId[], DateTime?, DateTime? and bool. The four COM arguments follow
        /// it in that same order.
        /// </summary>
        [Description("Возвращает данные мультипликаторов по российским компаниям за период")]
        public ITableResult GetMultipliersByCompanies(object companyCodes, object startDate = null, object endDate = null, bool onlyUniqueValues = false)
            => MethodBase.GetCurrentMethod().MakeComCallAsync(this,
                (TypedId[] codes, DateTime? start, DateTime? end, bool unique) => _provider.GetMultipliersByCompaniesAsync(codes, start, end, unique),
                companyCodes, startDate, endDate, onlyUniqueValues).GetTableResult();

        /// <summary>
        /// Takes no arguments, so only the provider method is passed.
        /// </summary>
        [Description("Возвращает справочник полей мультипликаторов")]
        public ITableResult GetMultipliersList()
            => MethodBase.GetCurrentMethod().MakeComCallAsync(this, _provider.GetMultipliersListAsync).GetTableResult();

        /// <summary>
        /// Takes the same company codes and optional period as the multipliers query, but passes a
        /// method group instead of a typed lambda.
        /// </summary>
        [Description("Возвращает торговую статистику, участвующую в расчете мультипликаторов за период")]
        public ITableResult GetMultipliersTradeStatistics(object companyCodes, object startDate = null, object endDate = null)
            => MethodBase.GetCurrentMethod().MakeComCallAsync(this, _provider.GetMultipliersTradeStatisticsAsync, companyCodes, startDate, endDate).GetTableResult();
    }
}
