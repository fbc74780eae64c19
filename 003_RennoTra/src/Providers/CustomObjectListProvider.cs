/*
 * Binds the shared list logic to object lists. Lists and items come from the local storage's
 * object repositories, and items are linked to their list by ObjectList_ROWID.
 */
using RennoTra.LocalStorage;
using RennoTra.Models;
using System;

namespace RennoTra.Providers
{
    public class CustomObjectListProvider : BaseCustomListProvider<ObjectList, ObjectListItem>, ICustomObjectListProvider
    {
        private readonly ILocalStorage _localStorage;

        public CustomObjectListProvider(ILocalStorage localStorage)
        {
            // A null storage fails here at construction rather than on the first list call.
            _localStorage = localStorage ?? throw new ArgumentNullException(nameof(localStorage));
        }

        protected override IBaseListRepository<ObjectList, ObjectListItem> ListRepository => _localStorage.ObjectListRepository;
        protected override IRepository<ObjectListItem> ListItemRepository => _localStorage.ObjectListItemRepository;
        protected override string ForeignKey => nameof(ObjectListItem.ObjectList_ROWID);
    }
}
