/*
 * Ties a fields command to CurrenciesFieldsEx by forwarding the provider to BaseFieldsCommand; no
 * members added.
 */
using RennoTra.Models;
using RennoTra.Providers;

namespace RennoTra.Commands
{
	internal class CurrenciesDictionaryFieldsCmd : BaseFieldsCommand<CurrenciesFieldsEx>
	{
		public CurrenciesDictionaryFieldsCmd( IUniversalFieldsProvider fieldsProvider ) : base( fieldsProvider )
		{

		}
	}
}
