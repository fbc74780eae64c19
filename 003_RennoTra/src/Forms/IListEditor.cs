/*
 * Editor of named lists with long ids. The base contract lists, checks names and deletes. The
 * generic contract adds a list and returns its id, replaces its items and reads items of type T.
 */
using System.Collections.Generic;

namespace RennoTra.Forms
{
    public interface IListEditor
    {
        IEnumerable<IListEditorItem> GetLists();
        bool ContainsName(string name);
        bool DeleteList(long listId);
    }

    public interface IListEditorItem
    {
        string GetName();
        long GetId();
    }

    public interface IListEditor<T> : IListEditor
    {
        long AddList(string name, IEnumerable<T> listItems);
        bool UpdateList(long listId, IEnumerable<T> listItems);
        IEnumerable<T> GetListItems(long listId);
    }
}
