/*
 * Ties a fields command to BondCalculatorFields; the constructor only forwards the provider to
 * BaseFieldsCommand and nothing else is added.
 */
using System.ComponentModel.Design;
using RennoTra.Models;
using NetOffice.ExcelApi;
using RennoTra.Providers;

namespace RennoTra.Commands
{
	internal class BondCalcFieldsCmd : BaseFieldsCommand<BondCalculatorFields>
	{
		public BondCalcFieldsCmd( IUniversalFieldsProvider fieldsProvider ) : base( fieldsProvider )
		{
		}
	}
}
