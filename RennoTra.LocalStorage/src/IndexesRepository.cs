/*
 * Stores ListFields rows in dh_IndicatorList, keeps the inherited PrimaryKey and is also exposed
 * as an IDHRepository.
 */
using Efir.DataHub.Models.Models.Indicator;

namespace RennoTra.LocalStorage
{
    public interface IIndexesRepository : IRepository<ListFields>, IDHRepository { }

    public class IndexesRepository : BaseRepository<ListFields>, IIndexesRepository
    {
        public IndexesRepository(IConnection connection) : base(connection) { }
        public override string RepoTableName => "dh_IndicatorList";
    }
}
