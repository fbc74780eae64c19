/*
 * Stores FuturesFields rows in dh_MoexFutures, keyed by id_iss, and also exposes them through
 * IDHRepository.
 */
using Efir.DataHub.Models.Models.Moex;

namespace RennoTra.LocalStorage
{
    public interface IFuturesRepository : IRepository<FuturesFields>, IDHRepository { }

    public class FuturesRepository : BaseRepository<FuturesFields>, IFuturesRepository
    {
        public FuturesRepository(IConnection connection) : base(connection) { }
        public override string RepoTableName => "dh_MoexFutures";
        public override string PrimaryKey => "id_iss";
    }
}
