/*
 * Keeps named filter lists in addin_FilterList and their items in the item repository, linked by
 * the list's SQLite ROWID. AddList saves the list, reads it back to learn the ROWID SQLite
 * assigned, stamps that id on every item and then saves the items. UpdateList and DeleteList
 * always clear the items by FilterList_ROWID before they change or remove anything.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RennoTra.Caches;
using RennoTra.Models;

namespace RennoTra.LocalStorage
{
    public interface IFilterListRepository : IBaseListRepository<FilterList, FilterItem> { }

    public class FilterListRepository : BaseRepository<FilterList>, IFilterListRepository
    {
        public FilterListRepository(IConnection connection) : base(connection) { }
        public override string RepoTableName => "addin_FilterList";

        /// <summary>
        /// Returns the new list's ROWID, or -1 if either save fails; a duplicate or empty name
        /// throws. filterItems is enumerated twice, so it must be a materialized collection or the
        /// assigned ids are lost.
        /// </summary>
        public long AddList(string name, CacheType cacheType, IEnumerable<FilterItem> filterItems)
        {
            if (name.IsNone()) throw new ArgumentNullException(nameof(name));

            var list = GetList(name);
            if (list != null)
                throw new Exception($"Список \"{name}\" уже существует");
            
            list = new FilterList() {ListType = cacheType, ListName = name};

            if (!TrySaveData(new[] {list})) return -1;

            // The list is re-read because TrySaveData does not return the ROWID, and items need it
            // as their foreign key.
            list = GetList(name);
            if (list == null || list.ROWID == 0)
                throw new Exception($"Список \"{name}\" не был сохранен");

            filterItems.ForEach(v => v.FilterList_ROWID = list.ROWID);
            if (!LocalStorage.FilterListItemRepository.TrySaveData(filterItems)) return -1;
            return list.ROWID;

            // The SQL filter limits the search to user-made lists of this cacheType
            // (Predefined=0); the name is then matched in memory with EqualsInvariant.
            FilterList GetList(string n) => GetData($"{nameof(FilterList.ListType)}={(int) cacheType} and {nameof(FilterList.Predefined)}=0", null)
                .FirstOrDefault(v=>v.ListName.EqualsInvariant(n));
        }

        /// <summary>
        /// Replaces the items completely: all old items of listId are deleted first, then the given
        /// ones are saved under that id.
        /// </summary>
        public bool UpdateList(long listId, IEnumerable<FilterItem> filterItems)
        {
            LocalStorage.FilterListItemRepository.DeleteData($"{nameof(FilterItem.FilterList_ROWID)}={listId}");
            filterItems.ForEach(v => v.FilterList_ROWID = listId);
            return LocalStorage.FilterListItemRepository.TrySaveData(filterItems);
        }

        /// <summary>
        /// Items go first so none are left pointing at a removed list; the result is true only if
        /// no row with that ROWID remains.
        /// </summary>
        public bool DeleteList(long listId)
        {
            LocalStorage.FilterListItemRepository.DeleteData($"{nameof(FilterItem.FilterList_ROWID)}={listId}");
            string clause = $"ROWID={listId}";
            DeleteData(clause);
            return !HasData(clause);
        }
    }
}
