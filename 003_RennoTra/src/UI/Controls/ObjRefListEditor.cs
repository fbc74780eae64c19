/*
 * Adapts a custom object list provider to the list editor interface by converting between TypedId
 * pairs and ObjectListItem records in both directions. Adding, name checks and listing are scoped
 * to CacheType, while reading, updating and deleting go by list id alone. Provider and CacheType
 * must both be set before any call.
 */
using Common;
using RennoTra.Caches;
using RennoTra.Forms;
using RennoTra.Models;
using RennoTra.Providers;
using System;
using System.Collections.Generic;
using System.Linq;

namespace RennoTra.UI.Controls
{
    internal class ObjRefListEditor : IObjectListEditor
    {
        public ICustomObjectListProvider Provider { get; set; }
        public CacheType CacheType { get; set; }
        public long AddList(string name, IEnumerable<TypedId> listItems)
        {
            return Provider.AddList(name, CacheType, listItems.Select(v => new ObjectListItem { ItemId = v.Id, ItemType = v.Type }).ToArray());
        }

        public bool ContainsName(string name)
        {
            return Provider.HasList(name, CacheType);
        }

        public bool DeleteList(long listId)
        {
            return Provider.DeleteList(listId);
        }

        public IEnumerable<TypedId> GetListItems(long listId)
        {
            return Provider.GetListItems(listId).Select(v => new TypedId(v.ItemId, v.ItemType));
        }

        public IEnumerable<IListEditorItem> GetLists()
        {
            // Each stored list becomes a GenericObjectList built from its row id and list name,
            // and that id is what later calls pass back as listId.
            return Provider.GetLists(CacheType).Select(v => new GenericObjectList(v.ROWID, v.ListName));
        }

        public bool UpdateList(long listId, IEnumerable<TypedId> listItems)
        {
            return Provider.UpdateList(listId, listItems.Select(v => new ObjectListItem { ItemId = v.Id, ItemType = v.Type }).ToArray());
        }
    }
}
