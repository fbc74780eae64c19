using RennoTra.Common;
using RennoTra.Models;
using RennoTra.Providers;
using static RennoTra.Providers.Extensions;

namespace RennoTra.Commands
{
	/// <summary>
	/// Uses the RennoTra.Models FuturesFieldsRetyped type explicitly; adds no behaviour.
	/// </summary>
	internal class MoexFuturesFieldsCmd : BaseFieldsCommand<RennoTra.Models.FuturesFieldsRetyped>
	{
		public MoexFuturesFieldsCmd( IUniversalFieldsProvider fieldsProvider ) : base( fieldsProvider )
		{

		}
	}
}
