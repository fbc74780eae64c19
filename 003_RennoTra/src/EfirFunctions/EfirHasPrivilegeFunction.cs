/*
 * Exposes a volatile Excel function that asks the subscription provider whether the user has a
 * named privilege. It skips argument preparation and blocks on the async call. The provider's
 * result is returned directly to the cell.
 */
using ExcelDna.Integration;
using System.Threading.Tasks;

namespace RennoTra.EfirFunctions
{
	internal class EfirHasPrivilegeFunction : BaseFunction
	{
		private readonly Providers.ISubscriptionProvider _provider;
		public EfirHasPrivilegeFunction(FunctionRequirements requirements, Providers.ISubscriptionProvider provider)
			: base(requirements)
		{
			_provider = provider;
		}

		[ExcelFunction(Description = "Имеет ли пользователь указанную привилегию в системе Эфир", Category = "EFIR Helpers"
		, IsVolatile = true, IsMacroType = false)]
		public object EfirHasPrivilege([ExcelArgument(Name = "Name", Description = "Название привилегии")] string name)
		{
			var result = Task.Run(async () =>
			{
				return await _provider.HasPrivilegeAsync(name);
			}).Result;

			return result;
		}
	}
}
