/*
 * Ties a fields command to PriceCenterHistoryField by forwarding the provider to
 * BaseFieldsCommand; no members added.
 */
using RennoTra.Models;
using RennoTra.Providers;

namespace RennoTra.Commands
{
	internal class PriceCenterHistoryFields : BaseFieldsCommand<PriceCenterHistoryField>
	{
		public PriceCenterHistoryFields( IUniversalFieldsProvider fieldsProvider ) : base( fieldsProvider )
		{

		}
	}
}
