/*
 * Declares the COM-visible contract for affiliation queries: each method returns an ITableResult,
 * and the TemplatesTelemetry property exposes the shared telemetry object. INN lists, group ids
 * and dates are typed object, which COM sees as a VARIANT. Every argument after the first in every
 * method is optional with a declared default.
 */
using System;
using System.Runtime.InteropServices;
using System.ComponentModel;
using RennoTra.Common;
 
namespace RennoTra
{
    /// <summary>
    /// The Guid fixes the interface identity that COM clients bind to, so changing it, or
    /// reordering members, breaks clients built against the current layout.
    /// </summary>
    [ComVisible(true), Guid("14653FB3-A9A0-4723-9169-1A30193617F4")]
    public interface IAffiliateComApi
    {
        [Description("Возвращает список аффилированных лиц и организаций для указанной компании на заданную дату")]
        ITableResult List(string orgId, [Optional] [DefaultParameterValue(null)] object actualDate);

        ITemplatesTelemetry TemplatesTelemetry { get; }

        [Description("Возвращает список ссылок на исходные отчеты по аффилированным лицам")]
        ITableResult Reports(string orgId);

        [Description("Возвращает справочник типов аффилированности")]
        ITableResult Types();

        /// <summary>
        /// A call that passes only inns gets stopWhen 1, minSharePart 20, useManagementRelations
        /// true and resultTypeId 1. Because resultTypeId is object, its default is a boxed 1.
        /// </summary>
        [Description("Возвращает информацию о цепочке связей компании")]
        ITableResult GetCompanyGroupChains(object inns, [Optional] [DefaultParameterValue(null)] object actualDate, [Optional] [DefaultParameterValue(1)] int stopWhen, [Optional] [DefaultParameterValue(20)] int minSharePart, [Optional] [DefaultParameterValue(true)] bool useManagementRelations, [Optional] [DefaultParameterValue(1)] object resultTypeId);

        [Description("Возвращает информацию о принадлежности компаний к группам компаний")]
        ITableResult GetCompanyGroupMembers(object inns, [Optional] [DefaultParameterValue(null)] object actualDate, [Optional] [DefaultParameterValue(1)] object resultTypeId);

        [Description("Возвращает состав групп по идентификаторам групп")]
        ITableResult GetCompanyGroups(object groupIds, [Optional] [DefaultParameterValue(null)] object actualDate, [Optional] [DefaultParameterValue(1)] object resultTypeId);

        [Description("Возвращает описание отношений в группах компаний")]
        ITableResult GetCompanyGroupRelations([Optional] [DefaultParameterValue(null)] object actualDate, [Optional] [DefaultParameterValue(1)] object resultTypeId);
    }
}
