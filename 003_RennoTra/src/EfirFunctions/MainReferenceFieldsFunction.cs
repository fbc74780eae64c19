/*
 * Excel worksheet function that lists the metadata fields of global-instrument reference data and
 * writes them as a table anchored at the calling cell. PrepareCall checks the raw arguments, and
 * BaseParamsParser then builds a MainReferenceFieldsRequest. ReturnCall runs a lambda that filters
 * the provider's fields by group and builds a TableDefinition with a fixed column order. The
 * lambda returns either a table-writing operation or an intersection error. The fintoolType
 * argument reaches the request, but the lambda never reads FintoolType.
 */
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using Common;
using Common.TableExtensions;
using RennoTra.Models;
using RennoTra.Operations;
using RennoTra.Providers;
using ExcelDna.Integration;
using System;

namespace RennoTra.EfirFunctions
{
	internal class MainReferenceFieldsFunction: BaseTableFunction
	{
		private readonly IUniversalFieldsProvider _fieldsProvider;
		
		public MainReferenceFieldsFunction(FunctionRequirements requirements, IUniversalFieldsProvider fieldsProvider, IOperationsFactory factory)
			: base(requirements, factory)
		{
			_fieldsProvider = fieldsProvider;
		}

		private class MainReferenceFieldsRequest: ExcelInvokeParams
		{
			public string FintoolType { get; set; }
			public string FieldGroup { get; set; }
		}

		/// <summary>
		/// Column order of the output table, assigned to TableDefinition.Fields; the columns appear
		/// left to right in this order.
		/// </summary>
		private static readonly string[] _fieldsOrder = { "GroupCode", "SubGroup", "Code", "NameRus", "NameEng" };

		[ExcelFunction(
			Description = "Список полей в справочных данных глобальных инструментов", 
			Category = "BRIDAZO Functions", 
			IsVolatile = false)]
		public object MainReferenceFields(
			[ExcelArgument(Name = "Fintool Type", Description = "(устарел, игнорируется) Тип инструмента:\nBOND, DEPO, FUND, MPC или SHARE.")] [DefaultValue(null)] 
			string fintoolType,
			[ExcelArgument(Name = "Field Group", Description = "(необязательный) Группа полей")] [DefaultValue(null)] 
			string fieldGroup
		)
		{
			var prepared = PrepareCall(MethodBase.GetCurrentMethod(), fintoolType, fieldGroup);
			if (prepared.HasError)
				return prepared.Error;
			if (!BaseParamsParser.TryCreateRequest(prepared, out MainReferenceFieldsRequest request, false, false))
				return ErrorReport(request);

			return ReturnCall(prepared, request, () =>
			{
				// An empty FieldGroup (IsNone) keeps every field. Otherwise only fields whose
				// GroupCode matches under EqualsInvariant remain.
				var fields = _fieldsProvider.GetCastedFields<MetadataDictionaryColumns>()
					.Where(v => request.FieldGroup.IsNone() || request.FieldGroup.EqualsInvariant(v.GroupCode));
				if (fields == null)
					return GenericError(prepared, $"Ошибка получения списка полей в справочных данных глобальных инструментов");
				
				// Both settings apply the header and captions on both axes, so GetEntireRange
				// below covers more than the data rows alone.
				TableDefinition<MetadataDictionaryColumns> tableDef = new TableDefinition<MetadataDictionaryColumns>(fields)
				{
					Fields = _fieldsOrder,
					ShowHeader = ShowHeader.Both,
					CaptionsUsage = DataUsage.Both
				};
				// The range is computed from the caller cell before anything is written. If it
				// intersects, IntersectionError is returned and no operation is produced.
				if (!request.IntersectsWith(tableDef.GetEntireRange(request.Caller)))
					return tableDef.RowsToTableOperation(request.Caller, Factory);
				return IntersectionError(prepared);
			});
		}
	}

}
