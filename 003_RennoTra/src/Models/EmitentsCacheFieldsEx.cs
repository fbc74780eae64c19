/*
 * Turns an issuer record into a cache item and code-check result: fininstid is the id,
 * shortname_rus is the name, and is_finorg picks the description.
 */
#nullable enable
using RennoTra.Caches;

namespace RennoTra.Models
{
    public class EmitentsCacheFieldsEx : EmitentsFieldsReduced, ICheckIdentifier, IRequestedCode, ICacheItem
    {
        public bool IsEmpty { get; set; } = false;
        public string RequestedCode { get; set; } //Запрошенный код

        public long GetPrimaryId()
        {
            // A null fininstid maps to 0, and GetSecondaryId returns the same value.
            return (long)(fininstid ?? 0);
        }

        public string? GetPrimaryName()
        {
            return shortname_rus;
        }

        public long GetSecondaryId()
        {
            return GetPrimaryId();
        }

        public string RequestedType { get; set; } //Тип запрошенного кода
        public string RequestedCodeError { get; set; } //Статус проверки запрошенного кода
        public string FoundType { get; set; } //Тип найденной записи из списка
        public bool IsValid { get; set; }

        public string? GetDescription()
        {
            // Null gives Неизвестно, 1 gives the financial label, and any other value, such as 0,
            // gives the non-financial one.
            return is_finorg == null ? "Неизвестно" : (is_finorg == 1 ? "Финансовая организация" : "Нефинансовая организация");
        }
    }
}
