/*
 * Maps account subscription privileges to table dh_AccountSubscriptionPrivilege, with PrivilegeId
 * as primary key. Every read and save is inherited from BaseRepository.
 */
using Efir.DataHub.Models.Models.Account;
using RennoTra.Models;

namespace RennoTra.LocalStorage
{
    public interface ISubscriptionPrivilegesRepository : IRepository<SubscriptionPrivilege> { }

    public class SubscriptionPrivilegesRepository : BaseRepository<SubscriptionPrivilege>, ISubscriptionPrivilegesRepository
    {
        public SubscriptionPrivilegesRepository(IConnection connection) : base(connection) { }

        public override string RepoTableName => "dh_AccountSubscriptionPrivilege";
        public override string PrimaryKey => nameof(SubscriptionPrivilege.PrivilegeId);
    }
}
