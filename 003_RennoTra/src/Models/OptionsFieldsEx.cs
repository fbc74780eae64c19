/*
 * Adapts an options record for caching, requested-code checks and paging: id_options is both the
 * primary and the secondary id, full_name is the display name, and the description is Опцион
 * followed by option_type.
 */
using RennoTra.Caches;
using Newtonsoft.Json;
using Efir.DataHub.Models.Models;
using Efir.DataHub.Models.Models.Moex;
using System.Xml.Serialization;

namespace RennoTra.Models
{
    /// <summary>
    /// Обёртка над OptionsFields
    /// </summary>
#nullable enable
    public class OptionsFieldsEx : OptionsFields, ICacheItem, ICheckIdentifier, IRequestedCode, IPagingBase
    {
        public bool IsEmpty { get; set; } = false;
        public string RequestedCode { get; set; } //Запрошенный код
        public string RequestedType { get; set; } //Тип запрошенного кода
        public string RequestedCodeError { get; set; } //Статус проверки запрошенного кода
        public string FoundType { get; set; } //Тип найденной записи из списка
        public bool IsValid { get; set; }
        /// <summary>
        /// Maps the nullable base counter to a plain int for IPagingBase, reading null as 0.
        /// </summary>
        int IPagingBase.counter { get => counter ?? 0; set => counter = value; }

        public int rn { get; set; }

        public string? GetDescription()
        {
            // If option_type is null, the interpolation yields "Опцион " with a trailing space,
            // never null.
            return $"Опцион {option_type}";
        }

        public long GetPrimaryId()
        {
            return id_options;
        }

        public string GetPrimaryName()
        {
            return full_name;
        }

        public long GetSecondaryId()
        {
            return id_options;
        }
    }
}
