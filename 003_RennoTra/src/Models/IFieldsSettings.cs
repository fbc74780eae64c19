using Newtonsoft.Json;
using System;
using System.ComponentModel;

namespace RennoTra.Models
{
    /// <summary>
    /// Настройки команды 'Поля'
    /// </summary>
    public interface IFieldsSettings : ICommandSettings
    {
        /// <summary>
        /// Список выбранных полей
        /// </summary>
        [Description("Выбранные поля")]
        string[] SelectedFields { get; set; }


        /// <summary>
        /// Объекта. Тип полей и тип параметров, например
        /// (typeof(F01Fields), typeof(F01CommandParams)).
        /// Может быть null, но тогда нельзя вызывать метод SetCommandSettings
        /// </summary>
        [JsonIgnore]
        (Type CommandType, Type DependentCommand) CommandTypes { get; set; }

        /// <summary>
        /// Ссылка на диапазон с кодами полей
        /// </summary>
        [Description("Ссылка на диапазон с кодами полей")]
        string SelectedFieldsAddress { get; set; }
    }
}
