/*
 * Ties a fields command to MsfoCustomReportListFields; the constructor only forwards the provider
 * to BaseFieldsCommand, adding nothing else.
 */
using RennoTra.Common;
using RennoTra.Models;
using RennoTra.Providers;
using static RennoTra.Providers.Extensions;

namespace RennoTra.Commands
{
	internal class MsfoCustomReportListFieldsCmd : BaseFieldsCommand<MsfoCustomReportListFields>
	{
		public MsfoCustomReportListFieldsCmd( IUniversalFieldsProvider fieldsProvider ) : base( fieldsProvider )
		{

		}
	}
}
