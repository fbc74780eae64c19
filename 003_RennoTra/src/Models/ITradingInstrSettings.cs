using System;

namespace RennoTra.Models
{
    /// <summary>
    /// Настройки TradingInstruments
    /// </summary>
    public interface ITradingInstrSettings : ICommandSettings
    {
        /// <summary>
        /// Идентификатор инструмента
        /// </summary>
        ValueAddress<TypedId> Instrument { get; }
   
        /// <summary>
        /// Идентификатор торговой площадки
        /// </summary>
        ValueAddress<string> TradeSite { get; }
    }
}
