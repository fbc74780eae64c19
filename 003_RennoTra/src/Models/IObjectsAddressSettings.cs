using System;
using System.ComponentModel;

namespace RennoTra.Models
{
    /// <summary>
    /// Интерфейс настроек команд, в которых можно выбрать набор идентификаторов по ссылке на диапазон
    /// </summary>
    public interface IObjectsAddressSettings : IOnSheetSettings, ICommandSettings
    {
        /// <summary>
        /// Ссылка на диапазон с кодами
        /// </summary>
        [Description("Ссылка на диапазон с кодами")]
        string CodesAddress { get; set; }

        /// <summary>
        /// Коды
        /// </summary>
        [Description("Коды")]
        TypedId[] Codes { get; set; }
    }
}
