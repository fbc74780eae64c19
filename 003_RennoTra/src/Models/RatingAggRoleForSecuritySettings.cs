/*
 * Collects options for an aggregated rating query on a single date for a set of instruments. The
 * instrument set comes from the inherited address settings, the date comes from a value/address
 * pair, and the aggregation rules come from the IRatingSettings block. The defaults give a new
 * object a complete rule set: the instrument rating is included, role I, list 1, Best usage, Max
 * aggregation and scale ratio 3.
 */
using Efir.DataHub.Models.Requests.V2.Rating;
using System;
using System.ComponentModel;

namespace RennoTra.Models
{
	/// <summary>
	/// Settings for aggregated ratings by role for securities on a single date.
	/// </summary>
	public class RatingAggRoleForSecuritySettings : GenericAddressSettings, IInstrumentsAddress, IFullHeader, IOutput, IRatingSettings
	{
		#region IOnSheetSettings
		public string FirstCellAddress { get; set; }

		public bool? NewSheet { get; set; }
		#endregion

		#region IFieldsSettings
		public string[] SelectedFields { get; set; }
		#endregion

		#region IDefaultHeaderSettings
		public HeaderTypes? HeaderType { get; set; }
		public bool? WithTooltips { get; set; }
		#endregion

		#region ICommandSettings
		public (Type CommandType, Type DependentCommand) CommandTypes { get; set; }
		#endregion

		#region IFullHeader
		public HeaderCaseEnum? HeaderCase { get; set; }
		public string SelectedFieldsAddress { get; set; }
		#endregion

		#region Settings
		/// <summary>
		/// Defaults to true, so the instrument's own rating is requested unless it is switched off.
		/// </summary>
		[Description("Включить рейтинг инструмента")]
		public bool GetInstrRating { get; set; } = true;

		[Description("Дата")]
		public ValueAddress<DateTime?> DateValueAddress { get; set; } = new ValueAddress<DateTime?>();
		#endregion

		#region IRatingSettings
		/// <summary>
		/// Starts with the single role code I. Any mix of the listed codes can replace it.
		/// </summary>
		[Description("Коды ролей (I, G, O, B)")]
		public string[] Roles { get; set; } = new[] { "I" };

		public GenericAddressSettings Ratings { get; set; } = new GenericAddressSettings();

		/// <summary>
		/// Defaults to aggregation list 1.
		/// </summary>
		public long? AggregationListId { get; set; } = 1;

		/// <summary>
		/// The three holders below are created with explicit starting values, Best and Max. The
		/// others are created empty.
		/// </summary>
		[Description("Учет иностранных КРА")]
		public ValueAddress<UsingTypePriority> UsingType { get; set; } = new ValueAddress<UsingTypePriority>(UsingTypePriority.Best);
		[Description("Метод агрегации")]
		public ValueAddress<AggTypeMany> AggType { get; set; } = new ValueAddress<AggTypeMany>(AggTypeMany.Max);
		/// <summary>
		/// Nullable enum holder with no starting value, so no priority agency is set unless one is
		/// chosen.
		/// </summary>
		[Description("Приоритетное агентство")]
		public ValueAddress<PriorityAgency?> PriorityAgency { get; set; } = new ValueAddress<PriorityAgency?>();
		[Description("Ожидаемые рейтинги")]
		public ValueAddress<bool> UseExpectedRatings { get; set; } = new ValueAddress<bool>();
		[Description("Оценка от 2-х КРА")]
		public ValueAddress<bool> AtLeast2RA { get; set; } = new ValueAddress<bool>();
		/// <summary>
		/// A null depth means no ageing limit is sent from these settings.
		/// </summary>
		[Description("Устаревание, мес.")]
		public ValueAddress<int?> DepthInMonths { get; set; } = new ValueAddress<int?>();
		[Description("Тип заморозки")]
		public ValueAddress<Efir.DataHub.Models.Requests.V2.Rating.FreezingType?> FreezingType { get; set; } = new ValueAddress<Efir.DataHub.Models.Requests.V2.Rating.FreezingType?>();
		/// <summary>
		/// The value type is a non-nullable int starting at 3, so the holder carries a ratio id
		/// even when untouched.
		/// </summary>
		[Description("Соотношение шкал")]
		public ValueAddress<int> ScaleRatioId { get; set; } = new ValueAddress<int>(3);
		#endregion
	}
}
