/*
 * Ties a fields command to the EmitentsFields model from the DataHub Dfa namespace, named in full;
 * the constructor only forwards the provider.
 */
using RennoTra.Models;
using Common;
using RennoTra.Providers;
using Efir.DataHub.Models.Models.Dfa;

namespace RennoTra.Commands
{
	internal class DfaEmitentsFieldsCmd : BaseFieldsCommand<Efir.DataHub.Models.Models.Dfa.EmitentsFields>
	{
		public DfaEmitentsFieldsCmd( IUniversalFieldsProvider fieldsProvider ) : base( fieldsProvider )
		{
		}
	}
}
