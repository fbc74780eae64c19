/*
 * Ties a fields command to MsfoReportFieldsHyperEx; the constructor only forwards the provider to
 * BaseFieldsCommand, adding no behaviour.
 */
using RennoTra.Models;
using RennoTra.Providers;

namespace RennoTra.Commands
{
	internal class EmitentMsfoReportsSimpleFieldsCmd : BaseFieldsCommand<MsfoReportFieldsHyperEx>
	{
		public EmitentMsfoReportsSimpleFieldsCmd( IUniversalFieldsProvider fieldsProvider ) : base( fieldsProvider )
		{
		}
	}
}
