/*
 * Declares how an organizers-and-roles request is built from a CallInfo, turned into a filter
 * string and resolved into roles. It is then laid out as table definitions, either asynchronously
 * or from organizers the caller supplies.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Common;
using Common.TableExtensions;
using RennoTra.Models;

namespace RennoTra.Providers
{
    public interface IIssueOrgAndRolesProvider
    {
        Task<IList<ITableDefinition>> GetTable(IssueOrgAndRolesRequest request);
        IList<ITableDefinition> GetLayout(IssueOrgAndRolesRequest request, IEnumerable<OrganizersFieldsEx> organizers);
        List<ListOrgRolesFieldsEx> ResolveRoles(IssueOrgAndRolesRequest request);

        string GetFilter(IssueOrgAndRolesRequest request);

        bool TryCreateRequest(CallInfo call, out IssueOrgAndRolesRequest request);
    }
}
