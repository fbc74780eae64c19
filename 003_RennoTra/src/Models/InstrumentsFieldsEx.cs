/*
 * Adapts an Info instruments record for caching and requested-code checks: id is both the primary
 * and the secondary id, name is the display name, and cfi_name is the description. It also adds
 * PascalCase properties that read and write the base fields directly.
 */
using RennoTra.Caches;
using System.Xml.Serialization;

namespace RennoTra.Models
{
    /// <summary>
    /// Обёртка над InstrumentsFields
    /// </summary>
    [ExcludeFields(new string[] { "IsinCode", "RegCode", "NrdCode" })]
    public class InstrumentsFieldsEx : Efir.DataHub.Models.Models.Info.InstrumentsFields, ICacheItem, ICheckIdentifier, IRequestedCode
    {
        public bool IsEmpty { get; set; } = false;

        // Each alias stores nothing of its own; setting Id_iss, for example, changes id and
        // therefore the cache key.
        public long Id_iss { get => id; set => id = value; }

        public string SecId { get => seccode; set => seccode = value; }

        public string IsinCode { get => isin; set => isin = value; }

        public string RegCode { get => reg_code; set => reg_code = value; }

        public string NrdCode { get => nrd_code; set => nrd_code = value; }

        public string RequestedCode { get; set; } //Запрошенный код
        public string RequestedType { get; set; } //Тип запрошенного кода
        public string RequestedCodeError { get; set; } //Статус проверки запрошенного кода
        public string FoundType { get; set; } //Тип найденной записи из списка
        public bool IsValid { get; set; }

        public string GetDescription()
        {
            return cfi_name;
        }

        public long GetPrimaryId()
        {
            return id;
        }

        public string GetPrimaryName()
        {
            return name;
        }

        public long GetSecondaryId()
        {
            return id;
        }
    }
}
