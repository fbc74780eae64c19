/*
 * Ties a fields command to the OptionsFields model from the DataHub Moex namespace, named in full;
 * the constructor only forwards the provider.
 */
using RennoTra.Models;
using Common;
using RennoTra.Providers;
using Efir.DataHub.Models.Models.Moex;

namespace RennoTra.Commands
{
	internal class MoexOptionFieldsDictionary : BaseFieldsCommand<Efir.DataHub.Models.Models.Moex.OptionsFields>
	{
		public MoexOptionFieldsDictionary( IUniversalFieldsProvider fieldsProvider ) : base( fieldsProvider )
		{

		}
	}
}
