/*
 * Adapts a DfaCommonDataFields record for caching and requested-code checks: Fintoolid is both the
 * primary and the secondary id, FullNameRus is the display name, and the description is always the
 * fixed label ЦФА.
 */
#nullable enable
using RennoTra.Caches;
using Newtonsoft.Json;
using System.Xml.Serialization;

namespace RennoTra.Models
{
    public class DfaCommonDataFieldsEx : DfaCommonDataFields, ICacheItem, ICheckIdentifier, IRequestedCode
    {
        /// <summary>
        /// Starts false on every instance; IsValid has no initializer, so it also starts false.
        /// </summary>
        public bool IsEmpty { get; set; } = false;

        public string RequestedCode { get; set; } //Запрошенный код
        public string RequestedType { get; set; } //Тип запрошенного кода
        public string RequestedCodeError { get; set; } //Статус проверки запрошенного кода
        public string FoundType { get; set; } //Тип найденной записи из списка
        public bool IsValid { get; set; }

        public long GetSecondaryId()
        {
            return Fintoolid;
        }

        public string? GetDescription()
        {
            return "ЦФА";
        }

        public long GetPrimaryId()
        {
            return Fintoolid;
        }

        public string GetPrimaryName()
        {
            return FullNameRus;
        }
    }
}
