/*
 * Ties a fields command to the CompaniesFields model from the DataHub Emitent namespace, named in
 * full; the constructor only forwards the provider to BaseFieldsCommand.
 */
using RennoTra.Models;
using Common;
using RennoTra.Providers;
using Efir.DataHub.Models.Models.Emitent;

namespace RennoTra.Commands
{
	internal class EmitentCompaniesFieldsCmd : BaseFieldsCommand<Efir.DataHub.Models.Models.Emitent.CompaniesFields>
	{
		public EmitentCompaniesFieldsCmd( IUniversalFieldsProvider fieldsProvider ) : base( fieldsProvider )
		{
		}
	}
}
