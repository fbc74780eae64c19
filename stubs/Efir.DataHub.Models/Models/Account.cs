// Stand-in for the DataHub service's model package (Efir.DataHub.Models), which its maker does not serve:
// only the types and members that the project uses, written from the project's callers.
using System.Collections.Generic;

namespace Efir.DataHub.Models.Models.Account
{
    public class LoginResponse
    {
        public string Token { get; set; }
    }

    public class SubscriptionPrivilege
    {
        public long? PrivilegeId { get; set; }
        public string Name { get; set; }
        public long? RoleId { get; set; }
        public long? UserId { get; set; }
        public string Code { get; set; }
    }

    public class SubscriptionResponse
    {
        public SubscriptionUser User { get; set; }
        public List<SubscriptionRole> Roles { get; set; }
        public List<SubscriptionPrivilege> Privilegies { get; set; }
    }

    public class SubscriptionRole
    {
        public long? RoleId { get; set; }
        public string Name { get; set; }
    }

    public class SubscriptionUser
    {
        public string Email { get; set; }
        public string FullName { get; set; }
    }
}
