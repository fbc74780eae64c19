/*
 * Declares the current user's subscription checks: role and privilege queries, subscription data
 * lookups and the user record.
 */
using Efir.DataHub.Models.Models.Account;
using RennoTra.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace RennoTra.Providers
{
    public interface ISubscriptionProvider
    {
        Task<bool> HasRoleAsync(string name);
        Task<bool> HasPrivilegeAsync(string privilege);
        /// <summary>
        /// This overload takes the Privilege enum instead of a string. Its members carry request
        /// descriptions.
        /// </summary>
        Task<bool> HasPrivilegeAsync(Privilege privilege);
        Task<bool> HasPrivilegeToViewReferenceDataAsync();
        /// <summary>
        /// Returns the subscription entries keyed by string. GetSubscriptionListAsync returns the
        /// same element type as a plain sequence.
        /// </summary>
        Task<Dictionary<string, SubscriptionPrivilegeEx>> GetSubscriptionDataAsync();
        Task<IEnumerable<SubscriptionPrivilegeEx>> GetSubscriptionListAsync();
        Task<SubscriptionUser> GetUserAsync();
        void ClearSubscriptionsCache();
    }
}
