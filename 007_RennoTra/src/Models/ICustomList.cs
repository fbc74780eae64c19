namespace RennoTra.Models
{
    /// <summary>
    /// Представление листов и книг в виде интерфейса. Единственное необходимое свойство - название.
    /// </summary>
    public interface ICustomList
    {
        /// <summary>
        /// Название.
        /// </summary>
        string ListName { get; }
    }
}
