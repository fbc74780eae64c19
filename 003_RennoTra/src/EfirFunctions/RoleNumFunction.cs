/*
 * Exposes the RoleNum worksheet function, which counts the organizations recorded for an issue
 * under a given role. Counts are held in a memory cache keyed by ID and role, checked before
 * ReturnCall. On a miss, the issue is resolved through the fintool cache and the role is matched
 * against the role list from the info API. The organizers are then queried with a filter on both
 * IDs. Only integer results are stored back in the cache.
 */
using DataHubAdapter;
using Common;
using ExcelDna.Integration;
using Efir.DataHub.Models.Requests.V2.Info;
using System.Linq;
using System.Threading.Tasks;
using Efir.DataHub.Models.Models.Info;
using RennoTra.Caches;
using RennoTra.Models;
using System.Reflection;
using RennoTra.Providers;
using System;

namespace RennoTra.EfirFunctions
{
    internal class RoleNumFunction : BaseFunction
    {
        private readonly IInfoApi _infoApi;
        private readonly IFinToolCache _finToolCache;
        private readonly IMemoryCache _cache;

        #region Конструкторы

        public RoleNumFunction(FunctionRequirements requirements, IInfoApi infoApi, IFinToolCache finToolCache, IMemoryCache cache)
            : base(requirements)
        {
            _infoApi = infoApi;
            _finToolCache = finToolCache;
            _cache = cache;
        }
        #endregion

        [ExcelFunction(Description = "Количество компаний, которое у данного выпуска записано по данной роли", Category = "BRIDAZO Functions", IsVolatile = false)]
        public object RoleNum([RennoTraArgument(Name = "ID", Description = "Выпуск (ISIN, RegCode или FintoolID)")] string id,
            [RennoTraArgument(Name = "Role", Description = "Роль (идентификатор или код)")] string role)
        {
            var callInfo = PrepareParsedCall(MethodBase.GetCurrentMethod(), id, role);
            if (callInfo.HasError)
                return ErrorReport(callInfo);

            string key = MakeCacheKey(id, role);
            // Only an int stored under the key counts as a hit; it is returned without calling the
            // API.
            if (_cache[key] is int countCahed)
                return countCahed;

            var result = ReturnCall(callInfo, () =>
            {
                if (!_finToolCache.TryFindItem(id, out SelectFintoolCacheFieldsEx fintoolReduced))
                    return InvalidInstrumentIdError(callInfo, id, "ID");

                // Task.Run with .Result blocks the calling thread until the async API call
                // completes.
                var orgRoles = Task.Run(async () => await _infoApi.ListOrgRolesAsync()).Result.Value;
                // Numeric role text is matched against role ids and any other text against role
                // codes, so "5" matches id 5 and never a code "5".
                var roleId = long.TryParse(role, out var roleNumber)
                    ? orgRoles.FirstOrDefault(r => r.id == roleNumber)?.id
                    : orgRoles.FirstOrDefault(r => r.code == role)?.id;

                if (roleId == null)
                    return GenericError(callInfo, $"Указанная роль '{role}' не поддерживается");

                // The filter joins the resolved fintool id and the matched role id.
                string filter = $"fintoolid = {fintoolReduced.fintoolid} and id_org_role = {roleId}";
                var organizers =
                    Task.Run(async () => await _infoApi.OrganizersAsync<OrganizersFields>(new OrganizersRequest { filter = filter })).Result.Value;

                // When HasAny is false the count is 0.
                return organizers.HasAny() ? organizers.Count() : 0;
            });

            // Errors are not cached, so a failing lookup is retried on the next call.
            if (result is int count)
                _cache.Add(key, new QueryResult<object>(result)
                    , _cache.GetDefaultExpiration());

            return result;
        }

        private static string MakeCacheKey(string id, string role)
        {
            // For ID "X1" and role "7" the key is "roleNum: X1_7".
            return $"roleNum: {id}_{role}";
        }
    }
}
