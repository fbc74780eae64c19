#nullable enable
using RennoTra.Caches;
using Efir.DataHub.Models.Models.Moex;

namespace RennoTra.Models
{
    /// <summary>
    /// Обёртка над SecuritiesFields
    /// </summary>
    public class SecuritiesFieldsEx : SecuritiesFields, ICacheItem, ICheckIdentifier, IRequestedCode
    {
        public bool IsEmpty { get; set; } = false;
        public string RequestedCode { get; set; } //Запрошенный код

        public string RequestedType { get; set; } //Тип запрошенного кода
        public string RequestedCodeError { get; set; } //Статус проверки запрошенного кода
        public string FoundType { get; set; } //Тип найденной записи из списка
        public bool IsValid { get; set; }

        public string? GetDescription()
        {
            // Returns cfi_name as is, which may be null.
            return cfi_name;
        }

        public long GetPrimaryId()
        {
            // The cache's primary id field and the stored table's key: id_iss. A null id_iss maps
            // to key 0, and the secondary id reuses it.
            return id_iss ?? 0;
        }

        public string GetPrimaryName()
        {
            // The display name is the exchange secid, not a descriptive name.
            return secid;
        }

        public long GetSecondaryId()
        {
            return GetPrimaryId();
        }
    }
}
