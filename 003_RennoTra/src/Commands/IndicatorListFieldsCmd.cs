/*
 * Ties a fields command to the ListFields model from the DataHub Indicator namespace, named in
 * full; the constructor only forwards the provider to BaseFieldsCommand.
 */
using RennoTra.Common;
using RennoTra.Models;
using RennoTra.Providers;
using static RennoTra.Providers.Extensions;

namespace RennoTra.Commands
{
	internal class IndicatorListFieldsCmd : BaseFieldsCommand<Efir.DataHub.Models.Models.Indicator.ListFields>
	{
		public IndicatorListFieldsCmd( IUniversalFieldsProvider fieldsProvider ) : base( fieldsProvider )
		{
		}
	}
}
