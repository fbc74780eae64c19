/*
 * Maps account subscription roles to table dh_AccountSubscriptionRole, keyed by RoleId.
 * BaseRepository supplies every operation.
 */
using Efir.DataHub.Models.Models.Account;
using RennoTra.Models;

namespace RennoTra.LocalStorage
{
    public interface ISubscriptionRolesRepository : IRepository<SubscriptionRole> { }

    public class SubscriptionRolesRepository : BaseRepository<SubscriptionRole>, ISubscriptionRolesRepository
    {
        public SubscriptionRolesRepository(IConnection connection) : base(connection) { }

        public override string RepoTableName => "dh_AccountSubscriptionRole";
        public override string PrimaryKey => nameof(SubscriptionRole.RoleId);
    }
}
