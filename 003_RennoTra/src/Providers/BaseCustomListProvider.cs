/*
 * Shared base for the custom list providers. List-level calls go to the subclass's list
 * repository. Item reads go to its item repository, filtered on the foreign-key column the
 * subclass names. Lists of one kind are picked with a raw condition built from the ListType column
 * and the integer value of the CacheType.
 */
using System;
using RennoTra.Caches;
using RennoTra.LocalStorage;
using RennoTra.Models;
using System.Collections.Generic;
using System.Linq;

namespace RennoTra.Providers
{
    public abstract class BaseCustomListProvider<TList, TItem> : ICustomListProvider<TList,TItem>
        where TList : ICustomList
    {
        protected abstract IBaseListRepository<TList, TItem> ListRepository { get; }

        protected abstract IRepository<TItem> ListItemRepository { get; }

        /// <summary>
        /// Column in the item table that holds the parent list id. GetListItems builds a condition
        /// such as "column=42" from it, so it must name a real column of the item repository.
        /// </summary>
        protected abstract string ForeignKey { get; }

        public virtual IEnumerable<TList> GetLists(CacheType cacheType)
        {
            // The condition reads like "ListType=2" for a CacheType whose value is 2. The matching
            // lists come back sorted by name.
            return ListRepository.GetData($"{nameof(ICustomList.ListType)}={(int) cacheType}").OrderBy(v => v.ListName);
        }

        public long AddList(string name, CacheType cacheType, TItem[] items)
        {
            return ListRepository.AddList(name, cacheType, items);
        }

        public bool UpdateList(long listId, TItem[] items)
        {
            return ListRepository.UpdateList(listId, items);
        }

        public bool DeleteList(long listId)
        {
            return ListRepository.DeleteList(listId);
        }

        public bool HasList(string name, CacheType cacheType)
        {
            // EqualsInvariant compares names only among lists of the given type, so the same name
            // under another CacheType does not count.
            return ListRepository.GetData($"{nameof(ICustomList.ListType)}={(int)cacheType}")
                .FirstOrDefault(v => v.ListName.EqualsInvariant(name)) != null;
        }

        public IEnumerable<TItem> GetListItems(long listId)
        {
            return ListItemRepository.GetData($"{ForeignKey}={listId}");
        }
    }
}
