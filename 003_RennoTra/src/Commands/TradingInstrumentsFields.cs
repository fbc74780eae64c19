/*
 * Specializes the generic fields command for InstrumentsColumns, adding no logic of its own.
 */
using RennoTra.Models;

using ExcelDna.Integration;

using NetOffice.ExcelApi;

namespace RennoTra.Commands
{
    internal class TradingInstrumentsFields : BaseFieldsCommand<InstrumentsColumns>
    {
        /// <summary>
        /// Hands the provider unchanged to the base constructor.
        /// </summary>
        public TradingInstrumentsFields(Providers.IUniversalFieldsProvider fieldsProvider) : base(fieldsProvider) { }
    }
}
