/*
 * Ties a fields command to the RennoTra.Models TradingInstrumentsFields type, named in full,
 * forwarding the provider to BaseFieldsCommand.
 */
using RennoTra.Models;
using RennoTra.Providers;

namespace RennoTra.Commands
{
	internal class CheckTradingInstrumentsFieldsCmd : BaseFieldsCommand<RennoTra.Models.TradingInstrumentsFields>
	{
		public CheckTradingInstrumentsFieldsCmd( IUniversalFieldsProvider fieldsProvider ) : base( fieldsProvider )
		{

		}
	}
}
