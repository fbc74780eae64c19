/*
 * Persists named object lists as a header table (addin_ObjectList) and an item table
 * (addin_ObjectListItem), linked by ObjectList_ROWID. ObjectListRepository owns the list
 * operations and writes items through LocalStorage.ObjectListItemRepository, always selecting them
 * by list id.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using RennoTra.Models;

namespace RennoTra.LocalStorage
{
    public interface IObjectListItemRepository : IRepository<ObjectListItem> { }
    public interface IObjectListRepository : IBaseListRepository<ObjectList, ObjectListItem> { }

    public class ObjectListItemRepository : BaseRepository<ObjectListItem>, IObjectListItemRepository
    {
        public ObjectListItemRepository(IConnection connection) : base(connection) { 
        }
        
        public override string RepoTableName => "addin_ObjectListItem";  
    }


    public class ObjectListRepository : BaseRepository<ObjectList>, IObjectListRepository
    {
        public ObjectListRepository(IConnection connection) : base(connection) { 
        }
        
        public override string RepoTableName => "addin_ObjectList";

        public long AddList(string name, Caches.CacheType cacheType, IEnumerable<ObjectListItem> items)
        {
            if (name.IsNone())
                throw new ArgumentNullException(nameof(name));

            // Finds the header by type in SQL, then by name in memory with EqualsInvariant. For
            // example, if the cast gives 2, the query filter is ListType=2.
            ObjectList list()
            {
                return GetData($"{nameof(ObjectList.ListType)}={(int)cacheType}").FirstOrDefault(v => v.ListName.EqualsInvariant(name));
            }

            var oList = list();
            if (oList != null)
                throw new System.Exception($"Список \"{name}\" уже существует");

            oList = new ObjectList { ListType = cacheType, ListName = name };

            if (!TrySaveData(new[] { oList }))
                return -1;
            // Re-read after saving to get the stored row and its ROWID; a missing row or a ROWID
            // of 0 counts as not saved.
            oList = list();

            if (oList == null || oList.ROWID == 0)
                throw new System.Exception($"Список \"{name}\" не был сохранен");

            // Each item is stamped with the header's ROWID in place, so the caller's objects are
            // changed.
            items.ForEach(v => v.ObjectList_ROWID = oList.ROWID);
            if (!LocalStorage.ObjectListItemRepository.TrySaveData(items))
                return -1;

            return oList.ROWID;
        }

        public bool UpdateList(long listId, IEnumerable<ObjectListItem> items)
        {
            // Replaces the list's contents: every item row of the list is deleted before the new
            // items are saved. The header row is neither checked nor changed.
            LocalStorage.ObjectListItemRepository.DeleteData($"{nameof(ObjectListItem.ObjectList_ROWID)}={listId}");

            items.ForEach(v => v.ObjectList_ROWID = listId);

            return LocalStorage.ObjectListItemRepository.TrySaveData(items);
        }

        public bool DeleteList(long listId)
        {
            LocalStorage.ObjectListItemRepository.DeleteData($"{nameof(ObjectListItem.ObjectList_ROWID)}={listId}");

            var condition = $"{nameof(ObjectList.ROWID)}={listId}";
            DeleteData(condition);


            // True once no header with that ROWID remains, which also holds for an id that never
            // existed.
            return !HasData(condition);
        }
    }
}
