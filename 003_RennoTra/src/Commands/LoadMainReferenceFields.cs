/*
 * Ties a fields command to FintoolFieldsReduced; the constructor only forwards the provider to
 * BaseFieldsCommand, adding no behaviour.
 */
using RennoTra.Models;
using RennoTra.Common;
using RennoTra.Providers;

namespace RennoTra.Commands
{
	internal class LoadMainReferenceFields : BaseFieldsCommand<FintoolFieldsReduced>
	{
		public LoadMainReferenceFields( IUniversalFieldsProvider fieldsProvider ) : base( fieldsProvider )
		{
		}
	}
}
