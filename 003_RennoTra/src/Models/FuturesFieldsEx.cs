/*
 * Adapts a futures record for caching, code checks and paging: id_iss is both the primary and the
 * secondary id, short_name (or secid) is the display name, and the description is built from
 * cfi_name. FuturesFieldsRetyped adds two nullable currency fields.
 */
using RennoTra.Caches;
using Efir.DataHub.Models.Models;
using Efir.DataHub.Models.Models.Moex;
using System;
using System.Xml.Serialization;

namespace RennoTra.Models
{
    /// <summary>
    /// Обёртка над FuturesFields
    /// </summary>
#nullable enable
    public class FuturesFieldsEx : FuturesFields, ICacheItem, ICheckIdentifier, IRequestedCode, IPagingBase
    {
        public bool IsEmpty { get; set; } = false;
        public string RequestedCode { get; set; } //Запрошенный код
        public string RequestedType { get; set; } //Тип запрошенного кода
        public string RequestedCodeError { get; set; } //Статус проверки запрошенного кода
        public string FoundType { get; set; } //Тип найденной записи из списка
        public bool IsValid { get; set; }
        /// <summary>
        /// Explicit IPagingBase.counter exposes the nullable base counter as an int, reading null
        /// as 0 and writing through to the base property.
        /// </summary>
        int IPagingBase.counter { get => counter ?? 0; set => counter = value; }

        public int rn { get; set; }
        public long GetPrimaryId()
        {
            return id_iss;
        }

        public string GetPrimaryName()
        {
            return short_name ?? secid;
        }

        public string? GetDescription()
        {
            if (cfi_name.IsNone())
                return null;
            // These three exact strings get the bare label.
            if (cfi_name == "Фьючерсы" || cfi_name == "Фьючерсы / Тип / Торговый" || cfi_name == "Фьючерсы / Поставка / Расчетный")
                return "Фьючерсы";
            // Any other value is split on " / " and its third part is appended, so "A / B / C"
            // gives "Фьючерсы C"; a value that does not split into exactly three parts gives
            // "Фьючерсы " with a trailing space.
            var items = cfi_name.Split(" / ");
            var type = items.Length == 3 ? items[2] : "";
            return $"Фьючерсы {type}";
        }

        public long GetSecondaryId()
        {
            return id_iss;
        }
    }

    /// <summary>
    /// The attribute lists IsValid and FoundType, which are inherited from FuturesFieldsEx.
    /// </summary>
    [ExcludeFields(new string[] { "IsValid", "FoundType" })]
    public class FuturesFieldsRetyped : FuturesFieldsEx
    {
        public string? ba_currency { get; set; }
        public string? ba_trade_currency { get; set; }

    }
}
