/*
 * Ties a fields command to MultiHistoryField by forwarding the provider to BaseFieldsCommand.
 */
using RennoTra.Models;
using RennoTra.Providers;

namespace RennoTra.Commands
{
	internal class LoadMarketDataFields : BaseFieldsCommand<MultiHistoryField>
	{
		public LoadMarketDataFields( IUniversalFieldsProvider fieldsProvider ) : base( fieldsProvider )
		{
		}
	}
}
