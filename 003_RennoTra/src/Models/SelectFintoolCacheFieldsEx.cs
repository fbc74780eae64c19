/*
 * Adapts a reduced fintool record for caching and requested-code checks: fintoolid is both the
 * primary and the secondary id (null becomes 0), nickname is the display name, and the description
 * comes from SelectFintoolCacheFieldsExt.GetInstrumentType.
 */
using RennoTra.Caches;
using Newtonsoft.Json;
using System.Xml.Serialization;

namespace RennoTra.Models
{
    public class SelectFintoolCacheFieldsEx : FintoolFieldsReduced, ICheckIdentifier, IRequestedCode, ICacheItem
    {
        public bool IsEmpty { get; set; } = false;

        /// <summary>
        /// The code-check properties are marked JsonIgnore, so Json.NET serialisation leaves them
        /// out, unlike IsEmpty.
        /// </summary>
        [JsonIgnore]
        public string RequestedCode { get; set; } //Запрошенный код

        public long GetPrimaryId()
        {
            return fintoolid ?? 0;
        }

        public string GetPrimaryName()
        {
            return nickname;
        }

        [JsonIgnore]
        public string RequestedType { get; set; } //Тип запрошенного кода

        [JsonIgnore]
        public string RequestedCodeError { get; set; } //Статус проверки запрошенного кода

        [JsonIgnore]
        public string FoundType { get; set; } //Тип найденной записи из списка

        [JsonIgnore]
        public bool IsValid { get; set; }

        public long GetSecondaryId()
        {
            return GetPrimaryId();
        }

        public string GetDescription()
        {
            // The whole record is passed, so the type can depend on any of its fields.
            return SelectFintoolCacheFieldsExt.GetInstrumentType(this);
        }
    }
}
