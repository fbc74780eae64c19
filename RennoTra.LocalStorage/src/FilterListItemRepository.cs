/*
 * Stores FilterItem rows in addin_FilterList; each row points to its parent list through
 * FilterList_ROWID, which FilterListRepository sets.
 */
using RennoTra.Models;

namespace RennoTra.LocalStorage
{
    public interface IFilterListItemRepository : IRepository<FilterItem> { }

    public class FilterListItemRepository: BaseRepository<FilterItem>, IFilterListItemRepository
    {
        public FilterListItemRepository(IConnection connection) : base(connection) { }
        public override string RepoTableName => "addin_FilterListItem";
    }
}
