/*
 * Stores FintoolFieldsReduced rows in dh_BridaZoSelectFintoolCache through BaseRepository; because
 * PrimaryKey is not overridden here, the base PrimaryKey decides the key column.
 */
using RennoTra.Models;

namespace RennoTra.LocalStorage
{
    public interface IFintoolsRepository : IRepository<FintoolFieldsReduced> { }

    public class FintoolsRepository : BaseRepository<FintoolFieldsReduced>, IFintoolsRepository
    {
        public FintoolsRepository(IConnection connection) : base(connection) { }
        public override string RepoTableName => "dh_BridaZoSelectFintoolCache";
    }
}
