using System.Collections.Generic;

namespace RennoTra.Models
{
    /// <summary>
    /// Базовый интерфейс локальных хранилищ.
    /// </summary>
    public interface IBaseLocalStorage
    {
        /// <summary>
        /// Список репозиториев
        /// </summary>
        IEnumerable<IBaseRepository> Repositories { get; }
    }
}
