using RennoTra.Caches;

namespace RennoTra.Models
{
    /// <summary>
    /// Представление листов и книг в виде интерфейса: название и тип кэша элементов.
    /// </summary>
    public interface ICustomList
    {
        /// <summary>
        /// Название.
        /// </summary>
        string ListName { get; }

        /// <summary>
        /// Кэш, к которому относятся элементы списка.
        /// </summary>
        CacheType ListType { get; }
    }
}
