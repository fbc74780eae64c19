/*
 * Exposes an Excel worksheet function that returns the list of fields usable in BondDateParams,
 * named in Russian or English. The base class parses and validates the Language argument. The
 * provider is then queried synchronously, and its table becomes a table operation for the calling
 * cell.
 */
using Common;
using Common.TableExtensions;
using RennoTra.Operations;
using RennoTra.Providers;
using ExcelDna.Integration;
using System.Threading.Tasks;

namespace RennoTra.EfirFunctions
{
	internal class BondDateFieldsFunction : BaseTableFunction
	{
		private readonly IBondDateFieldsProvider _bondDateFieldsProvider;

		public BondDateFieldsFunction(FunctionRequirements requirements, IBondDateFieldsProvider bondDateFieldsProvider, IOperationsFactory factory)
			: base(requirements, factory)
		{
			_bondDateFieldsProvider = bondDateFieldsProvider;
		}

		[ExcelFunction(Description = "Загружает список полей, доступных для получения через функцию BondDateParams"
		, Category = "BRIDAZO Functions", IsVolatile = false)]
		public object BondDateFields([RennoTraArgument(Name = "Language", Description =
				"RUS - русские наименования (по умолчанию),\nENG - английские наименования полей"
				, AllowReference = true, Default = "RUS", Acceptable = new object[] { "RUS", "ENG" })] object language)
		{
			var call = PrepareParsedCall(System.Reflection.MethodBase.GetCurrentMethod(), language);

			if (call.HasError)
				return ErrorReport(call);

			return ReturnCall(call, () =>
			{
				// Task.Run runs the async provider call on a thread-pool thread, and .Result
				// blocks the Excel call until the table arrives.
				var result = Task.Run(async () =>
				{
					return await _bondDateFieldsProvider.GetTableAsync(call.ArgValue<string>("language"));
				}).Result;

				// A null table from the provider becomes a generic error result rather than an
				// output range.
				if (result != null)
					return result.RowsToTableOperation(call.Caller, Factory);

				return GenericError(call, "Не удалось получить список полей");
			});
		}
	}
}
