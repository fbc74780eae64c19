using System;
using RennoTra.Caches;
using RennoTra.Models;

namespace RennoTra.Forms
{
    /// <summary>
    /// Форма закладки Параметры - Фильтр
    /// </summary>
    public interface IObjectsPeriodFieldsSettingsForm : INonModalForm<ObjectsPeriodFieldsSettings>
    {
        /// <summary>
        /// Закешировать значения полей выбранного типа при запуске команды и выводе окна
        /// </summary>
        /// <typeparam name="T">Тип поля</typeparam>
        void ResolveCache<T>() where T : ITypedCache;

        /// <summary>
        /// Установить зависимые поля (коды)
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="filter"></param>
        void SetColumns<T>(Func<BaseColumns, bool> filter = null);
    }
}
