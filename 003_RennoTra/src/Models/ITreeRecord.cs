namespace RennoTra.Models
{
    /// <summary>
    /// Тип для кэширования результатов базовых Re-запросов.
    ///  <see cref="ITreeNodeStyle"/>.
    /// </summary>
    public interface ITreeRecord : ITreeNodeStyle
    {
        /// <summary>
        /// Возвращает свойство для вывода записи в treeview.
        /// </summary>
        string GetId();

        /// <summary>
        /// Возвращает свойство для вывода записи в treeview.
        /// </summary>
        string GetName();

        /// <summary>
        /// Возвращает свойство для вывода записи в treeview.
        /// </summary>
        string GetParentId();


        /// <summary>
        /// Является ли это потомком.
        /// </summary>
        [ProviderIgnore]
        bool IsLeaf { get; set; }
    }
}
