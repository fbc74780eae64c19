/*
 * Stores SecuritiesFields rows in dh_MoexSecurities, with id_iss declared as the PRIMARY KEY
 * column and left out of the update SET list.
 */
using Efir.DataHub.Models.Models.Moex;

namespace RennoTra.LocalStorage
{
    public interface IMoexSecuritiesRepository : IRepository<SecuritiesFields> { }

    public class MoexSecuritiesRepository : BaseRepository<SecuritiesFields>, IMoexSecuritiesRepository
    {
        public MoexSecuritiesRepository(IConnection connection) : base(connection) { }
        public override string RepoTableName => "dh_MoexSecurities";
        public override string PrimaryKey => "id_iss";
    }
}
