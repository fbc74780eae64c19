namespace RennoTra.Models
{
    /// <summary>
    /// Базовый интерфейс репозитория
    /// </summary> 
    public interface IBaseRepository
    {
        /// <summary>
        /// Наименование таблицы, хранимой в БД.
        /// </summary>
        string RepoTableName { get; }

        /// <summary>
        /// Уничтожить таблицу.
        /// </summary>
        void DropTable();
    }
}
