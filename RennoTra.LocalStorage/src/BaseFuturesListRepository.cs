/*
 * Maps BaseFuturesListFieldsEx rows to the SQLite table dh_InfoBaseFuturesList, and names
 * bcontract_fintool as the column CreateModelSql declares PRIMARY KEY; everything else is
 * inherited from BaseRepository.
 */
using Efir.DataHub.Models.Models.Bond;
using RennoTra.Models;

namespace RennoTra.LocalStorage
{
    public interface IBaseFuturesListRepository : IRepository<BaseFuturesListFieldsEx> { }

    public class BaseFuturesListRepository : BaseRepository<BaseFuturesListFieldsEx>, IBaseFuturesListRepository
    {
        public BaseFuturesListRepository(IConnection connection) : base(connection) { }
        public override string RepoTableName => "dh_InfoBaseFuturesList";
        public override string PrimaryKey => "bcontract_fintool";
    }
}
