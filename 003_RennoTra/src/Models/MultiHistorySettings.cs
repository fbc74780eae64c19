/*
 * Holds the settings for a multi-instrument history request: step, date range, time filter,
 * grouping and layout, merging, sorting and price extension, plus the field selection and header
 * and output settings. SwitchFields swaps the working field set with a backup copy. GetHeaderType
 * maps a field name to a header type.
 */
using Efir.DataHub.Models.Requests.V2.Rating;
using Newtonsoft.Json;
using System;
using System.ComponentModel;

namespace RennoTra.Models
{
	public class MultiHistorySettings: GenericAddressSettings, IInstrumentsAddress, IOutput, IDateFromToRef, IFullHeader
	{
		[Description("Шаг (по умолчанию 1DO)")]
		public string Step { get; set; } = "1DO";

		[Description("Начальная дата")]
		public ValueAddress<DateTime?> DateFromValueAddress { get; set; } = new ValueAddress<DateTime?>();

		[Description("Конечная дата")]
		public ValueAddress<DateTime?> DateToValueAddress { get; set; } = new ValueAddress<DateTime?>();

		[Description("Исключить периоды с нулевыми ценами у всех инструментов")]
		public bool ExcludeNullPricesInAllInstruments { get; set; }

		[Description("Тип фильтрации по времени")]
		public FilterByTime FilterByTime { get; set; }

		[Description("Параллельная (true) или последовательная (false) компоновка")]
		public bool IsParallel { get; set; }

		[Description("Тип группировки")]
		public GroupingType GroupingType { get; set; }

		[Description("Склеивать ячейки")]
		public bool MergeCells { get; set; }

		[Description("Направление сортировки времени (A - по возрастанию, D - по убыванию)")]
		public string SortTime { get; set; }

		[Description("Протягивать последнюю цену, если true")]
		public bool ExtendLastPrice { get; set; }

		#region Общее управление состоянием

		public (Type CommandType, Type DependentCommand) CommandTypes { get; set; }

		[JsonIgnore]
		public string[] BackupFields { get; set; }
		public string[] SelectedFields { get; set; }

		public HeaderTypes? HeaderType { get; set; }
		public bool? NewSheet { get; set; }
		public string FirstCellAddress { get; set; }
		public string SelectedFieldsAddress { get; set; }
		public bool? WithTooltips { get; set; }
		public HeaderCaseEnum? HeaderCase { get; set; }

		public void SwitchFields()
		{
			// Exchanges the two arrays by reference, so calling it twice restores the original
			// selection.
			var tmp = BackupFields;
			BackupFields = SelectedFields;
			SelectedFields = tmp;
		}

		/// <summary>
		/// Maps a field name to a header type: CODE gives Code and NAMEENG gives EngName. Any other
		/// name gives RusName, or null when nullDefault is true; for example, GetHeaderType("NAME",
		/// true) returns null.
		/// </summary>
		public static HeaderTypes? GetHeaderType(string fieldName, bool nullDefault = false)
		{
			switch (fieldName)
			{
				case "CODE":
					return HeaderTypes.Code;
				case "NAMEENG":
					return HeaderTypes.EngName;
				default:
				{
					if (!nullDefault)
						return HeaderTypes.RusName;
					break;
				}
			}
			return null;
		}

		#endregion
	}
}
