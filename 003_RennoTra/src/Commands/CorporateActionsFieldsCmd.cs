/*
 * Ties a fields command to CAFields; the constructor only forwards the provider to
 * BaseFieldsCommand and nothing else is added.
 */
using RennoTra.Common;
using RennoTra.Models;
using RennoTra.Providers;
using static RennoTra.Providers.Extensions;

namespace RennoTra.Commands
{
	internal class CorporateActionsFieldsCmd : BaseFieldsCommand<CAFields>
	{
		public CorporateActionsFieldsCmd( IUniversalFieldsProvider fieldsProvider ) : base( fieldsProvider )
		{
		}
	}
}
