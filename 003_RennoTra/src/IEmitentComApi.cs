/*
 * Declares the COM-visible contract for issuer reference data, where every method returns an
 * ITableResult. Arguments that may be a single value or a list are typed object, so a COM caller
 * can pass whatever variant it holds. The fixed Guid keeps the interface identity stable for
 * clients that bind to it, and each Description attribute carries the text shown for the method.
 */
using RennoTra.Common;
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace RennoTra
{
    [ComVisible(true)]
    [Guid("9860a36c-1a74-11ea-88a1-186024a4f1ba")]
    public interface IEmitentComApi
    {
        ITemplatesTelemetry TemplatesTelemetry { get; }

        /// <summary>
        /// dateFrom is a required DateTime, while dateTo is an object defaulting to null, so a
        /// caller may leave the end of the period out.
        /// </summary>
        [Description("Возвращает классификацию эмитентов")]
        ITableResult GetClassification(DateTime dateFrom, object dateTo = null, string filter = null);

        [Description("Возвращает список компаний, поддерживаемых в методах сервиса Emitent")]
        ITableResult GetCompanies(string filter = null);

        /// <summary>
        /// The short list takes ids as an object. The extended list takes no ids, only the filter.
        /// Both share the innAsString flag, which is off by default.
        /// </summary>
        [Description("Получить краткий справочник по эмитентам")]
        ITableResult GetEmitentList(object ids, string filter = null, bool innAsString = false);

        [Description("Получить расширенный справочник по эмитентам")]
        ITableResult GetEmitentListExt(string filter = null, bool innAsString = false);

        [Description("Получить краткий справочник по эмитенту")]
        ITableResult GetEmitentByCode(string code);

        [Description("Найти эмитентов по списку кодов (fininstId, ИНН, ОГРН, shortname)")]
        ITableResult FindEmitents(object codes);

        [Description("Возвращает полные описания групп по ID групп")]
        ITableResult GetCompanyGroupsMembers(object groupIds);

        /// <summary>
        /// actualOnDate may be omitted, and getLatestOnly defaults to false.
        /// </summary>
        [Description("Возвращает информацию о принадлежности компаний к группам компаний")]
        ITableResult GetCompanyGroupsByInclusions(object inns, object actualOnDate = null, bool getLatestOnly = false);

        [Description("Возвращает описание деятельности компании, планы и пр.")]
        ITableResult GetProfile(object codes);

        [Description("Возвращает сведения о банкротстве запрашиваемых компаний")]
        ITableResult GetBankruptList(object codes, object actualOnDate = null);

        [Description("Возвращает данные мультипликаторов по российским компаниям за период")]
        ITableResult GetMultipliersByCompanies(object companyCodes, object startDate = null, object endDate = null, bool onlyUniqueValues = false);

        [Description("Возвращает справочник полей мультипликаторов")]
        ITableResult GetMultipliersList();

        [Description("Возвращает торговую статистику, участвующую в расчете мультипликаторов за период")]
        ITableResult GetMultipliersTradeStatistics(object companyCodes, object startDate = null, object endDate = null);
    }
}
