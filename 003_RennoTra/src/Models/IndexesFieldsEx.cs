/*
 * Adapts an indicator list record for caching and requested-code checks: fintoolid is both the
 * primary and the secondary id, nickname is the display name, and indicatortype is the
 * description.
 */
using System.Xml.Serialization;
using Efir.DataHub.Models.Models.Indicator;
using RennoTra.Caches;

namespace RennoTra.Models
{
    /// <summary>
    /// Обёртка над ListFields
    /// </summary>
    public class IndexesFieldsEx : ListFields, ICacheItem, ICheckIdentifier, IRequestedCode
    {
        public bool IsEmpty { get; set; } = false;
        public string RequestedCode { get; set; } //Запрошенный код
        public string RequestedType { get; set; } //Тип запрошенного кода
        public string RequestedCodeError { get; set; } //Статус проверки запрошенного кода
        public string FoundType { get; set; } //Тип найденной записи из списка
        public bool IsValid { get; set; }

        public long GetPrimaryId()
        {
            // A null fintoolid becomes 0, and GetSecondaryId returns the same value.
            return fintoolid ?? 0;
        }

        public string GetPrimaryName()
        {
            return nickname;
        }

        public string GetDescription()
        {
            // Returns an empty string rather than null when indicatortype is missing.
            return indicatortype ?? "";
        }

        public long GetSecondaryId()
        {
            return GetPrimaryId();
        }
    }
}
