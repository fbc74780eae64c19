/*
 * Excel function that loads price-center history for one or more instruments over a date range and
 * writes it as a table at the formula cell, with headers above it. Synchronous steps come first.
 * They parse the request, default an empty field list to every HistoryFields property with
 * uppercase headers, and resolve the IDs in the securities cache. They also validate the dates and
 * check that there is room for headers. The async part then fetches history grouped by fintoolid,
 * builds rows in requested-ID order, and checks for intersection. Finally it optionally clears old
 * output, applies formats and writes rows in one macro. The formula cell receives the table's
 * first value.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using Common;
using Common.TableExtensions;
using DataHubAdapter;
using RennoTra.Caches;
using RennoTra.Models;
using RennoTra.Operations;
using RennoTra.Providers;
using ExcelDna.Integration;
using Efir.DataHub.Models.Models.RUPrice;

namespace RennoTra.EfirFunctions
{
    internal class PriceCenterHistoryFunction: BaseTableFunction
	{
		private readonly IRuPriceComProvider _ruPriceComProvider;
		private readonly IRuPriceSecuritiesCache _ruPriceSecuritiesCache;

		public PriceCenterHistoryFunction(FunctionRequirements requirements, IRuPriceComProvider ruPriceComProvider, IRuPriceSecuritiesCache ruPriceSecuritiesCache, IOperationsFactory factory)
			: base(requirements, factory)
		{
			_ruPriceComProvider = ruPriceComProvider;
			_ruPriceSecuritiesCache = ruPriceSecuritiesCache;
		}

		private class PriceCenterHistoryRequest : ExcelInvokeParams
		{
			public TypedId[]						IDs { get; set; }
			public DateTime?						DateFrom { get; set; }
			public DateTime?						DateTo { get; set; }
			public string[]							Fields { get; set; }
			public bool								ShowHeaders { get; set; }
			public bool								AutoClean { get; set; }

			/// <summary>
			/// True only when both bounds are given and fall on the same calendar day; time of day
			/// is ignored. A missing bound gives false.
			/// </summary>
			public bool IsOneDay()
			{
				if (DateFrom.HasValue && DateTo.HasValue)
					return DateFrom.Value.Date == DateTo.Value.Date;
				return false;
			}
		}

		/// <summary>
		/// Built once per type. Each HistoryFields property maps to "m/d/yyyy" when its type is a
		/// date and to "General" otherwise. Keys ignore case, so requested field names need not
		/// match property casing.
		/// </summary>
		private static readonly Dictionary<string, string> FormatByFieldName =
			typeof(HistoryFields).GetProperties().ToDictionary(p => p.Name, p => p.PropertyType.IsDate() ? "m/d/yyyy" : "General", StringComparer.InvariantCultureIgnoreCase);

		/// <summary>
		/// Names that are not HistoryFields properties fall back to "General".
		/// </summary>
		private static string GetFormat(string field)
		{
			if (!FormatByFieldName.ContainsKey(field))
				return "General";
			return FormatByFieldName[field];
		}

		[ExcelFunction(
            Description = "Загружает таблицу с историческими данными по одному или нескольким инструментам за заданный период времени", 
            Category = "BRIDAZO Functions", 
            IsVolatile = false)]
        public object PriceCenterHistory(
	        [ExcelArgument(Name = "IDs", Description = "Список идентификаторов инструментов через запятую. Используются: FinToolID, ISIN, RegCode, NRDCode", AllowReference = true)] 
	        object IDs,
	        [ExcelArgument(Name = "DateFrom", Description = "(необязательный) Дата начала периода", AllowReference = true)] 
	        [DefaultValue(null)] 
	        object DateFrom,
	        [ExcelArgument(Name = "DateTo", Description = "(необязательный) Дата окончания периода", AllowReference = true)] 
	        [DefaultValue(null)] 
	        object DateTo,
	        [ExcelArgument(Name = "Fields", Description = "(необязательный) Массив полей, которые нужно вывести. Если параметр не задан, выводятся все поля.", AllowReference = true)] 
	        [DefaultValue(null)] 
	        [AcceptableModel(typeof(HistoryFields))]
	        object Fields,
	        [ExcelArgument(Name = "ShowHeaders", Description = "(необязательный) 0 - скрывать, 1 - показывать (значение по умолчанию)", AllowReference = true)] 
	        [DefaultValue(true)] 
	        object ShowHeaders,
	        [ExcelArgument(Name = "Auto Clean", Description = "(Необязательный) Автоматически очищать использованный диапазон под функцией (по умолчанию ИСТИНА)")] 
	        [DefaultValue(true)] 
	        object AutoClean
        )
        {
	        var prepared = PrepareCall(MethodBase.GetCurrentMethod(), IDs, DateFrom, DateTo, Fields, ShowHeaders, AutoClean);
	        if (prepared.HasError)
		        return prepared.Error;
	        if(!BaseParamsParser.TryCreateRequest(prepared, out PriceCenterHistoryRequest request, false, false))
				return ErrorReport(request);
			// Headers are uppercased only when the default full field list is used, not for
			// user-chosen fields.
			bool toUpper = false;
	        if (!request.Fields.HasAny())
			{
				request.Fields = typeof(HistoryFields).GetExactPropertyNames();
				toUpper = true;
			}

			// Splits the typed IDs into those known to the cache, keyed by TypedId and carrying
			// fintoolid, and those unknown.
			var (found, notFound) = _ruPriceSecuritiesCache.FindItems(request.IDs.ToTypedIds());
			// A partial miss only adds a warning and the call continues; an error is returned only
			// when no ID is found at all.
			if (notFound.Any())
			{
				if (!found.Any())
					return NotFoundInstrumentIdError(prepared, notFound.Keys.GetIds(), nameof(request.IDs));
				NotFoundInstrumentIdWarning(prepared, notFound.Keys.GetIds(), nameof(request.IDs));
			}

	        if (!SettingsValidator.TryValidateDateFromTo((request.DateFrom, request.DateTo), out string error))
		        return GenericError(prepared, error);

	        // Row 0 is the sheet's first row. Headers go above the formula cell
	        // (HeaderBeforeFormula), so there is no row left for them.
	        if (request.Caller.RowFirst == 0 && request.ShowHeaders)
		        return GenericError(prepared, "Над ячейкой с формулой нет места для вывода заголовка");
	        return ReturnCallAsync(prepared, async () =>
	        {
		        // fintoolid is always fetched so rows can be grouped per instrument. It appears in
		        // the output only if request.Fields names it.
		        var history = await _ruPriceComProvider.GetHistoryAsync(request.IDs, request.DateFrom, request.DateTo, RuPriceHistoryMethodVersion.V0, request.Fields.Concat(new[] { "fintoolid" }));
		        var historyById = history?.ToLookup(r => r.fintoolid);
		        if (historyById == null)
			        return GenericError(prepared, "Ошибка при получении исторических данных.");

				// Rows are emitted in the order of this sequence.
				var typedIds = request.IDs.FillTypesDistinct(_ruPriceSecuritiesCache);
				// IDs missing from the cache yield no rows. Found IDs yield their history sorted
				// by calcdate, and the lookup gives an empty sequence when the server returned
				// nothing for that fintoolid.
				IEnumerable<HistoryFields> GetRows(TypedId id)
		        {
			        if (!found.TryGetValue(id, out var found1))
				        return Enumerable.Empty<HistoryFields>();
			        return historyById[found1.fintoolid].OrderBy(h => h.calcdate);
		        }

				// Used only for one-day requests, so every instrument keeps a row. With 3 IDs and
				// no data for the second, the table has 3 rows and the middle one is blank. Over a
				// longer range, an ID without data adds no rows.
				IEnumerable<HistoryFields> EnsureNotEmpty(IEnumerable<HistoryFields> rows)
				{
					if (!rows.HasAny())
						return new List<HistoryFields> { new HistoryFields() };
					return rows;
				}

				var dataTable = new TableDefinition<HistoryFields>((request.IsOneDay() ? typedIds.Select(id => EnsureNotEmpty(GetRows(id))) : typedIds.Select(GetRows)).SelectMany(row => row))
		        {
					ShowHeader = request.ShowHeaders ? ShowHeader.Top : ShowHeader.None,
					Formats = request.Fields.Select(field => GetFormat(field)),
                    Fields = request.Fields,
			        HeaderBeforeFormula = true,
                    HeaderUppercase = toUpper
        };

				// Checked before any clearing, so on a conflict nothing on the sheet changes.
				if (request.IntersectsWith(dataTable.GetEntireRange(request.Caller)))
		        {
			        return IntersectionError(prepared);
		        }

				// Clears the area previously used under the function, sized by the new table's
				// width, before new rows are written.
				if (request.AutoClean)
				{
					request.ClearUsedRange(Factory, dataTable.Width);
				}

				// Formats go on first and the rows second, both run together as a single macro.
				new List<IExcelOperation> { Factory.ApplyFormatsOperation(request.Caller, dataTable), Factory.RowsToTableOperation(request.Caller, dataTable) }.PerformOperationsAsMacro();

				return dataTable.GetFirstValue();
	        });
        }

    }

}
