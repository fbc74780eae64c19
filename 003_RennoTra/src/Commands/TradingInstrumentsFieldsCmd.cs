using Efir.DataHub.Models.Models.Info;
using RennoTra.Providers;

namespace RennoTra.Commands
{
    /// <summary>
    /// Команда отображения полей таблицы состава индексов.
    /// </summary>
    internal class TradingInstrumentsFieldsCmd : BaseFieldsCommand<InstrumentsFields>
    {
        /// <summary>
        /// Field list follows InstrumentsFields.
        /// </summary>
        public TradingInstrumentsFieldsCmd(IUniversalFieldsProvider fieldsProvider) : base(fieldsProvider)
        {
        }
    }
}
