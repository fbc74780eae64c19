/*
 * Answers role and privilege questions about the current account's subscription. SubscriptionAsync
 * is the single source for these checks. It serves roles and privileges from the local
 * repositories when both hold data; otherwise it fetches them from the account API and replaces
 * both tables. The reference-data check also stores its answer in the memory cache.
 * GetSubscriptionDataAsync turns privileges whose code holds " /" into a code-keyed dictionary.
 * ClearSubscriptionsCache empties both tables, so the next check fetches from the API again.
 */
using DataHubAdapter;
using Efir.DataHub.Models.Models.Account;
using RennoTra.Caches;
using RennoTra.LocalStorage;
using RennoTra.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using EnumExtensions = System.EnumExtensions;

namespace RennoTra.Providers
{
    public class SubscriptionProvider : ISubscriptionProvider
    {
        public const string NO_PRIVILEGE_TO_VIEW_REFERENCEDATA_MESSAGE =
            "Отсутствует подписка на справочник глобальных инструментов. Обратитесь в службу поддержки.";
        /// <summary>
        /// The key joins the class and method names, giving
        /// "SubscriptionProvider.HasPrivilegeToViewReferenceDataAsync".
        /// </summary>
        private const string CACHE_KEY = nameof(SubscriptionProvider) + "." + nameof(HasPrivilegeToViewReferenceDataAsync);

        public static readonly string[] SubscriptionListFields = {"RoleName", "Mask", "Code", "Name"};

        private readonly IAccountApi _accountApi;
        private readonly ILocalStorage _localStorage;
        private readonly IMemoryCache _memoryCache;

        public SubscriptionProvider(IAccountApi accountApi,ILocalStorage localStorage, IMemoryCache memoryCache)
        {
            _accountApi = accountApi;
            _localStorage = localStorage;
            _memoryCache = memoryCache;
        }

        public async Task<bool> HasRoleAsync(string name)
        {
            var roles = (await SubscriptionAsync()).Roles;
            // A null Roles list yields false instead of throwing.
            return roles?.Select(r => r.Name).ContainsInvariant(name) ?? false;
        }

        public async Task<bool> HasPrivilegeAsync(string privilege)
        {
            var privilegies = (await SubscriptionAsync()).Privilegies;
            return privilegies?.Select(p => p.Code).ContainsInvariant(privilege) ?? false;
        }

        public Task<bool> HasPrivilegeAsync(Privilege privilege)
        {
            // The enum value becomes its description, and that text is the code compared against
            // each privilege.
            return HasPrivilegeAsync(EnumExtensions.GetEnumDescription(privilege));
        }

        public async Task<bool> HasPrivilegeToViewReferenceDataAsync()
        {
            if (_memoryCache[CACHE_KEY] is bool hasPrivilege) return hasPrivilege;
            // Either of two privileges grants access, and the second is queried only when the
            // first is absent.
            hasPrivilege = await HasPrivilegeAsync(Privilege.InfoFintoolReferenceData);
            if (!hasPrivilege)
            {
                hasPrivilege = await HasPrivilegeAsync(Privilege.InfoIFXFintoolRefData);
            }

            _memoryCache.Add(CACHE_KEY, QueryResult.FromResult(hasPrivilege));
            return hasPrivilege;
        }

        public async Task<Dictionary<string, SubscriptionPrivilegeEx>> GetSubscriptionDataAsync()
        {
            var response = await SubscriptionAsync();
            // ToDictionary throws if two roles share a RoleId, and any privilege whose RoleId has
            // no role falls back to the id's text below.
            var roles = response.Roles.ToDictionary(v => v.RoleId);
            var sd = response.Privilegies
                .Where(v => v.Code.Contains(" /")).Select(v => new SubscriptionPrivilegeEx
                {
                    Code = GetMaskCode(v.Code),
                    Name = v.Name,
                    RoleName = roles.GetValueOrDefault(v.RoleId)?.Name ?? v.RoleId.ToString(),
                    PrivilegeId = v.PrivilegeId,
                    RoleId = v.RoleId,
                    UserId = v.UserId,
                    Mask = v.Code
                })
                .OrderBy(v => v.Code)
                .ToDistinctDictionary(v => v.Code, v => v, StringComparer.InvariantCultureIgnoreCase);
            // TryAdd leaves an existing entry with the same code untouched, so the built-in
            // subscription entry appears only when the server sent none.
            sd.TryAdd("Account/Subscription", new SubscriptionPrivilegeEx
            {
                Code = "Account/Subscription",
                RoleName = "Подписка на RennoTra",
                Mask = "POST /Account/Subscription",
            });
            
            return sd;
        }

        public async Task<SubscriptionUser> GetUserAsync()
        {
            // The user is always fetched from the API, bypassing the local repositories.
            return (await _accountApi.SubscriptionAsync().ValueOrThrow()).User;
        }

        public async Task<IEnumerable<SubscriptionPrivilegeEx>> GetSubscriptionListAsync()
        {
            return (await GetSubscriptionDataAsync()).Values.OrderBy(v => v.RoleName).ThenBy(v => v.Mask);
        }

        public void ClearSubscriptionsCache()
        {
            _localStorage.SubscriptionRolesRepository.DeleteAllData();
            _localStorage.SubscriptionPrivilegesRepository.DeleteAllData();
        }

        private async Task<SubscriptionResponse> SubscriptionAsync()
        {
            var rolesRepo = _localStorage.SubscriptionRolesRepository;
            var privRepo = _localStorage.SubscriptionPrivilegesRepository;
            // Both tables must hold data; if either is empty, both are reloaded together.
            if (rolesRepo.HasData() && privRepo.HasData())
            {
                return new SubscriptionResponse
                {
                    Privilegies = privRepo.GetData().ToList(),
                    Roles = rolesRepo.GetData().ToList()
                };
            }

            var response = await _accountApi.SubscriptionAsync().ValueOrThrow();
            // Old rows are deleted before saving, so the tables hold only the latest response.
            rolesRepo.DeleteAllData();
            privRepo.DeleteAllData();
            rolesRepo.TrySaveData(response.Roles);
            privRepo.TrySaveData(response.Privilegies);
            return response;
        }

        private static string GetMaskCode(string mask)
        {
            return mask.Substring(mask.IndexOf(" /") + 2).Replace("/*/", "/").Replace("/*", "");
        }
    }
}
