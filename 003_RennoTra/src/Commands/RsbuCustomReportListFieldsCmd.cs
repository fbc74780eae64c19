/*
 * Ties a fields command to RsbuCustomReportListFields; the constructor only forwards the provider
 * to BaseFieldsCommand, adding nothing else.
 */
using RennoTra.Common;
using RennoTra.Models;
using RennoTra.Providers;
using static RennoTra.Providers.Extensions;

namespace RennoTra.Commands
{
	internal class RsbuCustomReportListFieldsCmd : BaseFieldsCommand<RsbuCustomReportListFields>
	{
		public RsbuCustomReportListFieldsCmd( IUniversalFieldsProvider fieldsProvider ) : base( fieldsProvider )
		{

		}
	}
}
