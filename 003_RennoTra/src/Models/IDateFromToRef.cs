using System;
using System.ComponentModel;

namespace RennoTra.Models
{
    /// <summary>
    /// Настройки команды, выбирающие дату с и по
    /// </summary>
    public interface IDateFromToRef : ICommandSettings
    {
        /// <summary>
        /// Начальная дата периода (ссылка)
        /// </summary>
        [Description("Период с (ссылка)")]
        ValueAddress<DateTime?> DateFromValueAddress { get; set; }

        /// <summary>
        /// Конечная дата периода (ссылка)
        /// </summary>
        [Description("Период по (ссылка)")]
        ValueAddress<DateTime?> DateToValueAddress { get; set; }
    }
}
