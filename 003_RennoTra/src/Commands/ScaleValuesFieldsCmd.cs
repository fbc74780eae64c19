/*
 * Ties a fields command to ScaleValueFieldsEx; the constructor only forwards the provider to
 * BaseFieldsCommand, adding no behaviour.
 */
using RennoTra.Models;
using RennoTra.Models.Ratings;
using RennoTra.Providers;

namespace RennoTra.Commands
{
	internal class ScaleValuesFieldsCmd : BaseFieldsCommand<ScaleValueFieldsEx>
	{
		public ScaleValuesFieldsCmd( IUniversalFieldsProvider fieldsProvider ) : base( fieldsProvider )
		{
		}
	}
}
