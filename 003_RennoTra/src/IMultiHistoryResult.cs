/*
 * COM-visible result that pairs an instruments table with a data table and an error text. All
 * three properties are get-only, so a COM client can read the result but not change it.
 */
using RennoTra.Common;
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace RennoTra
{
    [Obsolete("Не используется")]
    [ComVisible(true)]
    [Guid("8B75440B-3802-430B-AD33-B97A29745E71")]
    [Description("Модель истории инструментов")]
    public interface IMultiHistoryResult
    {
        /// <summary>
        /// Таблица с инструментами
        /// </summary>
        [Description("Таблица с инструментами")]
        ITableResult Instruments { get; }

        /// <summary>
        /// Таблица с данными
        /// </summary>
        [Description("Таблица с данными")]
        ITableResult Data { get; }

        /// <summary>
        /// Текст ошибки
        /// </summary>
        [Description("Текст ошибки")]
        string Error { get; }
    }
}
