/*
 * Ties a fields command to CountriesFieldsEx; the constructor only forwards the provider to
 * BaseFieldsCommand, adding no behaviour.
 */
using RennoTra.Models;
using RennoTra.Common;
using RennoTra.Providers;

namespace RennoTra.Commands
{
	internal class CountriesDictionaryFieldsCmd : BaseFieldsCommand<CountriesFieldsEx>
	{
		public CountriesDictionaryFieldsCmd( IUniversalFieldsProvider fieldsProvider ) : base( fieldsProvider )
		{
		}
	}
}
