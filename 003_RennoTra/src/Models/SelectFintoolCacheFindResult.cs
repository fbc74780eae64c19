#nullable enable
using System;

namespace RennoTra.Models
{
    /// <summary>
    /// Результат функции поиска
    /// </summary>
    public class SelectFintoolCacheFindResult : SelectFintoolCacheFieldsEx, IFindResult
    {
        /// <summary>
        /// Найден ли инструмент
        /// </summary>
        public bool Found => this.FoundType.Is();
    }
}
