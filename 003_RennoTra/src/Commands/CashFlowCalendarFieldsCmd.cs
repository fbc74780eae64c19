/*
 * Ties a fields command to CashFlowCalendarFieldsEx by forwarding the provider to
 * BaseFieldsCommand; no members added.
 */
using RennoTra.Models;
using RennoTra.Providers;

namespace RennoTra.Commands
{
	internal class CashFlowCalendarFieldsCmd : BaseFieldsCommand<CashFlowCalendarFieldsEx>
	{
		public CashFlowCalendarFieldsCmd( IUniversalFieldsProvider fieldsProvider ) : base( fieldsProvider )
		{
		}
	}
}
