using System;
using Newtonsoft.Json;

namespace DataHubAdapter
{
    /// <summary>
    /// Интерфейс кода ошибки, возвращаемой DataHub
    /// </summary>
    public interface ICodeError
    {
        /// <summary>
        /// Код ошибки
        /// </summary>
        [JsonIgnore]
        TypedId Code { get; set; }

        /// <summary>
        /// Текст ошибки
        /// </summary>
        [JsonIgnore]
        string Error { get; set; }
    }
}
