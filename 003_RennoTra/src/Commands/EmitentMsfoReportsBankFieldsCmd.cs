/*
 * Ties a fields command to MsfoBankReportFieldsEx; the constructor only forwards the provider to
 * BaseFieldsCommand, and the class adds nothing else.
 */
using RennoTra.Common;
using RennoTra.Models;
using RennoTra.Providers;
using static RennoTra.Providers.Extensions;

namespace RennoTra.Commands
{
	internal class EmitentMsfoReportsBankFieldsCmd : BaseFieldsCommand<MsfoBankReportFieldsEx>
	{
		public EmitentMsfoReportsBankFieldsCmd( IUniversalFieldsProvider fieldsProvider ) : base( fieldsProvider )
		{
		}
	}
}
