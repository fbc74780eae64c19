using RennoTra.Caches;
using System.Collections.Generic;

namespace RennoTra.Models
{
    /// <summary>
    /// Интерфейс обновлятора кэша финнструментов
    /// </summary>
    public interface ICacheUpdater
    {
        /// <summary>
        /// Запустить таймер обновления кэша.
        /// </summary>
        void StartUpdateTimer();

        /// <summary>
        /// Выбирает все поля кэша POCO
        /// </summary>
        IEnumerable<object> GetAll();

        /// <summary>
        /// Проверить наличие данных в репозитории.
        /// </summary>
        /// <returns>True - есть</returns>
        bool HasDataInRepo();

        /// <summary>
        /// Обновлять кэш только для новых записей (по возможности для кэша).
        /// </summary>
        bool IncrementalCache { get; }

        /// <summary>
        /// Репозиторий нового кэша находится в памяти (http://sqlite.org/inmemorydb.html)
        /// </summary>
        CacheType CacheType { get; }

        /// <summary>
        /// Получить все записи репозитория c нужнымы полями (полный список кэша) в виде массива обджекта.
        /// </summary>
        /// <returns>Набор значений кэша</returns>
        IEnumerable<object[]> GetKeyValues();

        /// <summary>
        /// Сбросить статус кэша
        /// и его читаемый репозиторий в файл
        /// </summary>
        void Reset();
    }
}
