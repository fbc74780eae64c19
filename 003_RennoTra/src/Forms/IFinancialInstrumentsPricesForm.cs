using RennoTra.Models;

namespace RennoTra.Forms
{
    /// <summary>
    /// Форма настроек цен финансовых инструментов (Ценовой центр).
    /// </summary>
    public interface IFinancialInstrumentsPricesForm : INonModalForm<RUPriceSettings>
    {
    }
}
