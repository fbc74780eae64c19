/*
 * Ties a fields command to HistoryFullFieldsEx by passing the provider to BaseFieldsCommand; it
 * adds no members.
 */
using RennoTra.Models;
using RennoTra.Providers;

namespace RennoTra.Commands
{
	internal class ArchiveHistoryFieldsCmd : BaseFieldsCommand<HistoryFullFieldsEx>
	{
		public ArchiveHistoryFieldsCmd( IUniversalFieldsProvider fieldsProvider ) : base( fieldsProvider )
		{

		}
	}
}
