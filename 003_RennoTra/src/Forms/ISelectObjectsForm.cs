using RennoTra.Caches;
using RennoTra.Models;
using System;
using System.Collections.Generic;
using Efir.DataHub.Models.Models;

namespace RennoTra.Forms
{
    /// <summary>
    /// Форма выбора инструментов
    /// </summary>
    public interface ISelectObjectsForm : INonModalForm<GenericAddressSettings>, IGenericColumns
    {
        /// <summary>
        /// Метод запроса списка записей по кодам
        /// </summary>
        Func<IEnumerable<TypedId>, IEnumerable<FindResultItem>> ObjectLoader { get; set; }

        /// <summary>
        /// Загрузить на форму тип кэша TypedCache
        /// </summary>
        /// <typeparam name="T">Тип кэша</typeparam>
        void ResolveCache<T>() where T : ITypedCache;
    }
}
