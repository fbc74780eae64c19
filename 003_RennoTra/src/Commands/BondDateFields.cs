/*
 * Ties a fields command to BondDateField by forwarding the provider to BaseFieldsCommand.
 */
using RennoTra.Models;
using RennoTra.Providers;

namespace RennoTra.Commands
{
	internal class BondDateFields : BaseFieldsCommand<BondDateField>
	{
		public BondDateFields( IUniversalFieldsProvider fieldsProvider ) : base( fieldsProvider )
		{

		}
	}
}
