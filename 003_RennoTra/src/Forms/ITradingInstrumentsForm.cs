using RennoTra.Models;

namespace RennoTra.Forms
{
    /// <summary>
    /// Форма настроек торговых инструментов.
    /// </summary>
    public interface ITradingInstrumentsForm : INonModalForm<TradingInstrumentsSettings>
    {
    }
}
