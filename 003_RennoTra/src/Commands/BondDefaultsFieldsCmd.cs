/*
 * Ties a fields command to DefaultsField; the constructor only forwards the provider to
 * BaseFieldsCommand and nothing else is added.
 */
using System.ComponentModel.Design;
using RennoTra.Models;
using NetOffice.ExcelApi;
using RennoTra.Providers;

namespace RennoTra.Commands
{
	internal class BondDefaultsFieldsCmd : BaseFieldsCommand<DefaultsField>
	{
		public BondDefaultsFieldsCmd( IUniversalFieldsProvider fieldsProvider ) : base( fieldsProvider )
		{

		}
	}
}
