/*
 * Exposes Affiliate data to COM callers, covering affiliated persons, source reports, affiliation
 * types and company group chains, members, compositions and relations. Each method hands its own
 * MethodBase, the instance, a provider async method and the raw arguments to MakeComCallAsync,
 * then turns the outcome into an ITableResult.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Timers;
using Serilog;
using RennoTra.Common;
using RennoTra.Models;
using RennoTra.Providers;
using Common;
using System.Reflection;
using RennoTra.Helpers;

namespace RennoTra
{
    /// <inheritdoc cref="IAffiliateComApi"/>
    [ClassInterface(ClassInterfaceType.None)]
    [Guid("37EAA2B4-BEF1-4623-AF33-DB04FFAFABA2")]
    [Description("Предоставляет доступ к методам контроллера Affiliate")]
    [ComVisible(true)]
    public class AffiliateComApi : BaseComApi, IAffiliateComApi
    {
        /// <summary>
        /// Resolved from the container for each instance when it is constructed, so every COM
        /// object holds its own reference.
        /// </summary>
        private readonly IAffiliateComProvider _provider = Container.Resolve<IAffiliateComProvider>();

        /// <summary>
        /// MethodBase.GetCurrentMethod() describes this COM method, and its signature and
        /// attributes travel to MakeComCallAsync along with the provider method that does the work.
        /// </summary>
        [Description("Возвращает список аффилированных лиц и организаций для указанной компании на заданную дату")]
        public ITableResult List(string orgId, [Optional] [DefaultParameterValue(null)] object actualDate)
            => MethodBase.GetCurrentMethod().MakeComCallAsync(this, _provider.GetListAsync, orgId, actualDate).GetTableResult();

        [Description("Возвращает список ссылок на исходные отчеты по аффилированным лицам")]
        public ITableResult Reports(string orgId)
            => MethodBase.GetCurrentMethod().MakeComCallAsync(this, _provider.GetReportsAsync, orgId).GetTableResult();

        [Description("Возвращает справочник типов аффилированности")]
        public ITableResult Types()
            => MethodBase.GetCurrentMethod().MakeComCallAsync(this, _provider.GetTypesAsync).GetTableResult();

        /// <summary>
        /// The Optional and DefaultParameterValue attributes let COM and VBA callers omit trailing
        /// arguments. When omitted, stopWhen is 1, minSharePart is 20, useManagementRelations is
        /// true and resultTypeId is 1.
        /// </summary>
        [Description("Возвращает информацию о цепочке связей компании")]
        public ITableResult GetCompanyGroupChains(object inns, [Optional] [DefaultParameterValue(null)] object actualDate, [Optional] [DefaultParameterValue(1)] int stopWhen, [Optional] [DefaultParameterValue(20)] int minSharePart, [Optional] [DefaultParameterValue(true)] bool useManagementRelations, [Optional] [DefaultParameterValue(1)] object resultTypeId)
            => MethodBase.GetCurrentMethod().MakeComCallAsync(this, _provider.GetCompanyGroupChainsAsync, inns, actualDate, stopWhen, minSharePart, useManagementRelations, resultTypeId).GetTableResult();

        [Description("Возвращает информацию о принадлежности компаний к группам компаний")]
        public ITableResult GetCompanyGroupMembers(object inns, [Optional] [DefaultParameterValue(null)] object actualDate, [Optional] [DefaultParameterValue(1)] object resultTypeId)
            => MethodBase.GetCurrentMethod().MakeComCallAsync(this, _provider.GetCompanyGroupMembersAsync, inns, actualDate, resultTypeId).GetTableResult();

        [Description("Возвращает состав групп по идентификаторам групп")]
        public ITableResult GetCompanyGroups(object groupIds, [Optional] [DefaultParameterValue(null)] object actualDate, [Optional] [DefaultParameterValue(1)] object resultTypeId)
            => MethodBase.GetCurrentMethod().MakeComCallAsync(this, _provider.GetCompanyGroupsAsync, groupIds, actualDate, resultTypeId).GetTableResult();

        /// <summary>
        /// This is the only group method without an identifier list. It takes just the date and the
        /// result type.
        /// </summary>
        [Description("Возвращает описание отношений в группах компаний")]
        public ITableResult GetCompanyGroupRelations([Optional] [DefaultParameterValue(null)] object actualDate, [Optional] [DefaultParameterValue(1)] object resultTypeId)
            => MethodBase.GetCurrentMethod().MakeComCallAsync(this, _provider.GetCompanyGroupRelationsAsync, actualDate, resultTypeId).GetTableResult();
    }
}
