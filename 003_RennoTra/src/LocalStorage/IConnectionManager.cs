using System.Data;

namespace RennoTra.LocalStorage
{
    /// <summary>
    /// Интерфейс менеджера соединения с локальным хранилищем
    /// </summary>
    public interface IConnectionManager
    {
        /// <summary>
        /// Возвращает соединение с локальным хранилищем (автоматически обновляет его при необходимости)
        /// </summary>
        /// <returns>Обновленное соединение с БД локального хранилища</returns>
        IDbConnection GetConnection();



        /// <summary>
        /// Возвращает соединение с локальным хранилищем в режиме записи (только для Free кэшей)
        /// </summary>
        /// <returns>Обновленное соединение с БД локального хранилища</returns>
        IDbConnection GetWriteConnection();


        /// <summary>
        /// Обновляет соединение с локальным хранилищем при необходимости
        /// </summary>
        void UpdateConnection();
    }
}
