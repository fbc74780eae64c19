/*
 * Holds the parameters for MOEX history: trading system, market and boards as ValueAddress
 * wrappers, a session type, an optional date range and header options. The obsolete Engine and
 * Market properties read through the wrappers. They write only when the wrapper holds no value, so
 * an old property cannot overwrite a value already set through EngineValueAddress or
 * MarketValueAddress.
 */
using System;
using System.ComponentModel;

namespace RennoTra.Models
{
    /// <summary>
    /// Настройки команды "История Moex"
    /// </summary>
    public class MoexHistorySettings : GenericAddressSettings, IMoexFieldsSettings, IInstrumentsAddress,
        IOnSheetSettings, IDateFromToRef, IFullHeader
    {

        /// <summary>
        /// Торговая система
        /// </summary>
        [Description("Торговая система")]
        public ValueAddress<string> EngineValueAddress { get; set; }= new ValueAddress<string>();

        /// <summary>
        /// Рынок
        /// </summary>
        [Description("Рынок")]
        public ValueAddress<string> MarketValueAddress { get; set;  }= new ValueAddress<string>();

        /// <summary>
        /// Режимы торгов
        /// </summary>
        [Description("Режимы торгов")]
        public ValueAddress<string[]> BoardsValueAddress { get; set; }= new ValueAddress<string[]>();

        /// <summary>
        /// Номер сессии (0 - общие итоги за день, 1 - основная торговая сессия, 2 - все сессии
        /// отдельно). По умолчанию общие итоги
        /// </summary>
        [Description(
            "Номер сессии (0 - общие итоги за день, 1 - основная торговая сессия, 2 - все сессии отдельно). По умолчанию общие итоги")]
        public SessionType Session { get; set; }


        /// <summary>
        /// Начальная дата (опционально)
        /// </summary>
        [Description("Начальная дата (опционально)")]
        public ValueAddress<DateTime?> DateFromValueAddress { get; set; }=new ValueAddress<DateTime?>();

        /// <summary>
        /// Конечная дата (опционально)
        /// </summary>
        [Description("Конечная дата (опционально)")]
        public ValueAddress<DateTime?> DateToValueAddress { get; set; } = new ValueAddress<DateTime?>();

        /// <summary>
        /// Header and field options for the implemented interfaces, null by default.
        /// </summary>
        public bool? WithTooltips { get; set; }
        public string[] SelectedFields { get; set; }
        public string SelectedFieldsAddress { get; set; }
        public HeaderTypes? HeaderType { get; set; }
        public (Type CommandType, Type DependentCommand) CommandTypes { get; set;}
        public HeaderCaseEnum? HeaderCase { get;  set; }

        #region backward compatibility

        /// <summary>
        /// Торговая система
        /// </summary>
        [Obsolete("Устарел в 2.25.1226.2")]
        public string Engine {
            // A null wrapper reads as null instead of throwing.
            get => EngineValueAddress?.Value;
            // Writes only when the wrapper or its value is null. It then replaces the wrapper with
            // a new one holding only the value, so an address the old wrapper held is not carried
            // over. For example, with Value null and an address set, Engine = "X" leaves Value "X"
            // and the old address gone.
            set{ if(EngineValueAddress?.Value==null) EngineValueAddress = new ValueAddress<string> { Value = value }; }
        }
         

        /// <summary>
        /// Рынок
        /// </summary>
        [Obsolete("Устарел в 2.25.1226.2")]
        public string Market { 
            get => MarketValueAddress?.Value;
            // Same rule as Engine. A market already held in MarketValueAddress ignores this
            // setter.
            set  { if (MarketValueAddress?.Value == null) MarketValueAddress = new ValueAddress<string> { Value = value }; }
        }

        #endregion
    }
}
