/*
 * Ties a fields command to the ProgramsFields model from the DataHub bond namespace, named in
 * full; the constructor only forwards the provider to BaseFieldsCommand.
 */
using RennoTra.Models;
using Common;
using RennoTra.Providers;
using Efir.DataHub.Models.Models.Bond;

namespace RennoTra.Commands
{
	internal class BondProgramsFieldsDictionary : BaseFieldsCommand<Efir.DataHub.Models.Models.Bond.ProgramsFields>
	{
		public BondProgramsFieldsDictionary( IUniversalFieldsProvider fieldsProvider ) : base( fieldsProvider )
		{
		}
	}
}
