/*
 * Exposes an Excel function that loads a bond's parameters for one date and returns them as a row
 * or a column table. The raw arguments are first prepared into a call, and a ParamsRequest is
 * built from that call. The sheet area reserved by Auto Clean is then cleared. Only when the
 * request was built successfully is the provider queried and its rows written back through the
 * operations factory. Otherwise the errors collected on the request are reported.
 */
using Common;
using Common.TableExtensions;
using RennoTra.Operations;
using RennoTra.Providers;
using ExcelDna.Integration;
using System;
using System.ComponentModel;
using System.Threading.Tasks;

namespace RennoTra.EfirFunctions
{
	internal class BondDateParamsFunction : BaseTableFunction
	{
		private readonly IBondDateParamsProvider _bondDateParamsProvider;

		public BondDateParamsFunction(FunctionRequirements requirements, IBondDateParamsProvider bondDateParamsProvider, IOperationsFactory factory)
			: base(requirements, factory)
		{
			_bondDateParamsProvider = bondDateParamsProvider;
		}

		[ExcelFunction(Description = "Загружает параметры облигации на указанную дату", Category = "BRIDAZO Functions"
		, IsVolatile = false)]
		public object BondDateParams([ExcelArgument(Name = "Id", Description = "Идентификатор инструмента", AllowReference = true)] object id,
			[ExcelArgument(Name = "Date", Description = "Дата расчета. По умолчанию используется текущая дата.", AllowReference = true)] [DefaultValue(null)] object date,
			[ExcelArgument(Name = "Fields", Description =
			"Список возвращаемых колонок, именуемых по Codename из функции BondDateFields", AllowReference = true)] [DefaultValue(null)] object fields,
			[ExcelArgument(Name = "Is String", Description =
				"Выводить результаты в виде:\n1 - строки (по умолчанию), 0 - столбца", AllowReference = true)] [DefaultValue(true)] object isString,
			[ExcelArgument(Name = "Show Names", Description =
				"Заголовки таблицы: <пусто> - не отображать, 0 - код поля,\n1 - русское название, 2 - английское название", AllowReference = true)] [DefaultValue(null)] object showNames,
			[ExcelArgument(Name = "Show Notes", Description =
				"Примечания к колонкам: <пусто> - не отображать,\n1 - на русском языке, 2 - на английском языке", AllowReference = true)] [DefaultValue(BondDateParamsProvider.NotesType.NotDefined)] object showNotes,
			[ExcelArgument(Name = "Auto Clean", Description = "Количество полей в автоматически очищаемой области таблицы", AllowReference = true)] [DefaultValue(null)] object autoClean)
		{
			var call = PrepareCall(System.Reflection.MethodBase.GetCurrentMethod(),
				id, date, fields, isString, showNames, showNotes, autoClean);

			if (call.HasError) return call.Error;

			// The result is kept and checked only after the clearing step. So a positive AutoClean
			// clears the area even when the request failed to parse.
			var useParameters = TryCreateRequest(call, out var request);

			if (request.AutoClean > 0)
			{
				// The cleared size is the larger of the field count and AutoClean. For example, 3
				// fields with AutoClean 10 clears 10 cells, and a null field list counts as 0. The
				// two extents are swapped between row output (IsString) and column output.
				var sz = Math.Max(request.Fields?.Length ?? 0, request.AutoClean);
				if (request.IsString)
					request.ClearSheetArea(Factory, sz, 1);
				else
					request.ClearSheetArea(Factory, 1, sz);
			}

			if (useParameters)
				return ReturnCall(call, request, () =>
				{
					var result = Task.Run(async () =>
					{
						return await _bondDateParamsProvider.GetTableAsync(request);
					}).Result;

					// A null table from the provider yields #VALUE! instead of a range.
					return result?.RowsToTableOperation(request.Caller, Factory)
						?? (object)ExcelError.ExcelErrorValue;
				});

			return ErrorReport(request);
		}

		/// <summary>
		/// Wraps the shared parser and fills a missing date with today's date passed through
		/// ToUnspecified. The default is applied whatever the parse result was.
		/// </summary>
		private static bool TryCreateRequest(CallInfo call, out ParamsRequest request)
		{
			var result = BaseParamsParser.TryCreateRequest(call, out request, true, false);
			request.Date = request.Date ?? DateTime.Today.ToUnspecified();
			return result;
		}
	}
}
