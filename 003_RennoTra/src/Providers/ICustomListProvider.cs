using RennoTra.Caches;
using System.Collections.Generic;

namespace RennoTra.Providers
{
    /// <summary>
    /// Интерфейс провайдера, реализующий работу с пользовательскими списками
    /// </summary>
    public interface ICustomListProvider<TList, TItem>
    {
        /// <summary>
        /// Метод добавления нового пользовательского списка
        /// </summary>
        long AddList(string name, CacheType cacheType, TItem[] items);

        /// <summary>
        /// Метод обновления пользовательского списка
        /// </summary>
        bool UpdateList(long listId, TItem[] ids);

        /// <summary>
        /// Метод удаления пользовательского списка
        /// </summary>
        bool DeleteList(long listId);

        /// <summary>
        /// Метод получения списка пользовательских списков
        /// </summary>
        /// <param name="cacheType">Тип списка</param>
        IEnumerable<TList> GetLists(CacheType cacheType);

        /// <summary>
        /// Метод получения флага наличия списка
        /// </summary>
        /// <param name="name">Имя списка</param>
        /// <param name="cacheType">Тип списка</param>
        bool HasList(string name, CacheType cacheType);

        /// <summary>
        /// Метод получения идентификаторов, входящих в пользовательский список
        /// </summary>
        IEnumerable<TItem> GetListItems(long listId);
    }
}
