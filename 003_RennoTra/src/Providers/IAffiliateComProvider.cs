/*
 * Declares the asynchronous lookups for affiliate data: lists and reports for an organisation,
 * affiliation types, company group chains, group members, groups by id, and group relations. Every
 * method returns a task of a sequence. Most lookups take an optional date and an optional result
 * type.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using Efir.DataHub.Models.Models.Affiliates;
using RennoTra.SystemEx;
using Newtonsoft.Json;
using Efir.DataHub.Models;
using RennoTra.Models;
using RennoTra.LocalStorage;
using DataHubAdapter;

namespace RennoTra.Providers
{
  public interface IAffiliateComProvider
	{
		Task<IEnumerable<ListFields>> GetListAsync(string orgId, DateTime? actualDate = null);
		Task<IEnumerable<ReportsFields>> GetReportsAsync(string orgId);
    /// <summary>
    /// When omitted, stopWhen is StopWhen.EndOfRelations, minSharePart is 20, management relations
    /// are included and resultTypeId is null.
    /// </summary>
    Task<IEnumerable<RennoTra.Models.CompanyGroupsChainsExNullable>> GetCompanyGroupChainsAsync(TypedId[] companyCodes, DateTime? actualDate = null, StopWhen stopWhen = StopWhen.EndOfRelations,
        int minSharePart = 20, bool useManagementRelations = true, CompanyGroupsResultTypeAffilates? resultTypeId = null);
    Task<IEnumerable<TypesFields>> GetTypesAsync();
		Task<IEnumerable<RennoTra.Models.UniversalCompanyGroupsMembersFieldsEx>> GetCompanyGroupMembersAsync(TypedId[] inns, DateTime? actualDate = null, CompanyGroupsResultTypeAffilates? resultTypeId = null);
    Task<IEnumerable<RennoTra.Models.UniversalCompanyGroupsMembersFields>> GetCompanyGroupsAsync(int[] groupIds, DateTime? actualDate = null, CompanyGroupsResultTypeAffilates? resultTypeId = null);
		/// <summary>
		/// Unlike the member and group lookups above, date has no default and resultTypeId is not
		/// nullable, so callers must pass both.
		/// </summary>
		Task<IEnumerable<RennoTra.Models.UniversalCompanyGroupsMembersFieldsEx>> GetAffiliatedCompaniesAsync(TypedId[] codes, DateTime? date, CompanyGroupsResultTypeAffilates resultTypeId);
		Task<IEnumerable<RennoTra.Models.UniversalCompanyGroupsMembersFieldsEx>> GetCompanyGroupsMappedAsync(TypedId[] codes, DateTime? date, CompanyGroupsResultTypeAffilates resultTypeId);
		Task<IEnumerable<RennoTra.Models.CompanyGroupRelationsFieldsFlat>> GetCompanyGroupRelationsAsync(DateTime? actualDate, CompanyGroupsResultTypeAffilates? resultTypeId);
	}
}
