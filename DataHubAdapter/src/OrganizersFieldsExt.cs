/*
 * Removes the role whose id equals INTERESANT_ROLE from organizer results and from the role list.
 * Both overloads await the task, return failed results untouched, and rewrap the filtered sequence
 * with QueryResult.FromResult.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Efir.DataHub.Models.Models.Info;
using RennoTra.Log;

namespace DataHubAdapter
{
	internal static class OrganizersFieldsExt
	{
		const int INTERESANT_ROLE = 67;

		public static async Task< IQueryResult<IEnumerable<T>>> WithoutObsoleteRole<T>(this
			 Task<IQueryResult<IEnumerable<T>>> dataTask) where T: OrganizersFields
		{
			var result = (await dataTask);
			// Where is lazy, so the filter runs each time the returned sequence is enumerated.
			return result.Fail ? result : QueryResult.FromResult(result.Value.Where(v => v.id_org_role != INTERESANT_ROLE), result);
		}


		public static async
			Task<IQueryResult<IEnumerable<ListOrgRolesFields>>>
			WithoutObsoleteRole(this Task<IQueryResult<IEnumerable<ListOrgRolesFields>>> dataTask)
		{
			var result = (await dataTask);
			return result.Fail ? result : QueryResult.FromResult(result.Value.Where(v => v.id != INTERESANT_ROLE), result);
		}
	}
}
