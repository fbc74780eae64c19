/*
 * Ties a fields command to BoardField by forwarding the provider to BaseFieldsCommand.
 */
using RennoTra.Models;
using RennoTra.Providers;

namespace RennoTra.Commands
{
	internal class MoexBoardsFieldsCmd : BaseFieldsCommand<BoardField>
	{
		public MoexBoardsFieldsCmd( IUniversalFieldsProvider fieldsProvider ) : base( fieldsProvider )
		{

		}
	}
}
