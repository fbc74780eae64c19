/*
 * Ties a fields command to CovenantsInfoFieldsEx; the constructor only forwards the provider to
 * BaseFieldsCommand, adding no behaviour.
 */
using System.ComponentModel.Design;
using RennoTra.Models;
using NetOffice.ExcelApi;
using RennoTra.Providers;

namespace RennoTra.Commands
{
	internal class BondCovenantInfoFieldsCmd : BaseFieldsCommand<CovenantsInfoFieldsEx>
	{
		public BondCovenantInfoFieldsCmd( IUniversalFieldsProvider fieldsProvider ) : base( fieldsProvider )
		{

		}
	}
}
