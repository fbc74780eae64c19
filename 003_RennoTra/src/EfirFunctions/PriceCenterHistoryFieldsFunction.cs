/*
 * Excel function that returns a three-column array describing the fields of price-center history:
 * field code, Russian full name, and group name in the chosen language. The function first fetches
 * history columns (narrowed by the filter string) and then the column groups. Each fetch blocks on
 * its async API call, and a failure of either returns GenericError with the exception message.
 * Fields and groups pass through the mapper. Rows are emitted group by group in ascending group
 * id, so fields of the same group stay together.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System;
using System.Threading.Tasks;
using System.Reflection;
using Common;
using Common.TableExtensions;
using RennoTra.Caches;
using RennoTra.Models;
using RennoTra.Operations;
using RennoTra.Log;

using ExcelDna.Integration;
using Newtonsoft.Json.Linq;
using Efir.DataHub.Models.Requests.V2.RUPrice;
using DataHubAdapter;
using RennoTra.Providers;
using NetOffice.ExcelApi.Enums;

namespace RennoTra.EfirFunctions
{
	internal class PriceCenterHistoryFieldsFunction: BaseColumnsFunction
	{
		private readonly IRuPriceApi _ruPriceApi;
		private readonly IEfirMapper _mapper;
		private readonly IAddInLogger _logger;

		public PriceCenterHistoryFieldsFunction(FunctionRequirements requirements, IRuPriceApi ruPriceApi, IEfirMapper mapper, IOperationsFactory factory)
			: base(requirements, factory)
		{
			_ruPriceApi = ruPriceApi;
			_mapper = mapper;
			_logger = requirements.Logger;
		}

		[ExcelFunction(
			Description = "Загружает описание полей, возвращаемых функцией PriceCenterHistory", 
			Category = "BRIDAZO Functions", 
			IsVolatile = false)]
		public object PriceCenterHistoryFields(
			[RennoTraArgument(Name = "Filter", Description = "(необязательный) Строка фильтрации", AllowReference = true)] 
			[DefaultValue(null)] string filter,
			[RennoTraArgument(Name = "Lang", Description = "(необязательный) Язык надписей:\nпусто или 0 - русский,\n1 - английский")] 
			[DefaultValue(Language.Ru)] 
			object lang)
		{
			var prepared = PrepareParsedCall(MethodBase.GetCurrentMethod(), filter, lang);
			if (prepared.HasError)
				return prepared.Error;
			return ReturnCall(prepared, () =>
			{
				// Blocks until the async request completes; the filter argument is sent unchanged.
				var historyFieldsResult = Task.Run(async () => await _ruPriceApi.HistoryColumnsAsync(new HistoryColumnsRequest {filter = filter})).Result;
				if (historyFieldsResult.Fail)
					return GenericError(prepared, historyFieldsResult.Exception.FullMessage());
				var historyFields = historyFieldsResult.Value
					.Select(f => _mapper.Map<PriceCenterHistoryField>(f)).OrderBy(field => field.IdGroup);
				var groupsResult = Task.Run(async () => await _ruPriceApi.HistoryColumnGroupsAsync()).Result;
				if (groupsResult.Fail)
					return GenericError(prepared, groupsResult.Exception.FullMessage());
				var groups = groupsResult.Value
					.OrderBy(g => g.id)
					.Select(g => _mapper.Map<PriceCenterHistoryGroup>(g))
					.Select(g => new { Group = g, Quantity = historyFields.Count(f => f.IdGroup == g.Id) })
					.Where(g => g.Quantity > 0);
				// The array is sized to all fields, but only fields belonging to a returned group
				// get filled. For example, with 10 fields of which 2 carry an IdGroup with no
				// matching group, the last 2 rows stay null.
				object[,] content = new object[historyFields.Count(), 3];
				int row = 0;
				foreach (var g in groups)
				{
					var fieldsOfGroup = historyFields.Where(f => f.IdGroup == g.Group.Id );
					foreach (var field in fieldsOfGroup)
					{
						content[row, 0] = field.Code;
						content[row, 1] = field.FullNameRus;
						// Language.En selects the English group name; any other parsed value
						// selects Russian.
						content[row, 2] = prepared.ArgValue<Language>(nameof(lang)) == Language.En ? g.Group.NameEng : g.Group.NameRus;
						row++;
					}
				}

				return content;
			});
		}

	}
}
