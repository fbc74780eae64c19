/*
 * Holds the settings for a multipliers request: company codes, selected fields, header style and a
 * from/to date range. A flag limits the output to the days on which values were calculated.
 */
using System;
using System.ComponentModel;
using Efir.DataHub.Models.Requests.V2.Rating;

namespace RennoTra.Models
{
	public class MultipliersSettings : BaseSettings, ICompaniesAddress, IFullHeader, IDateFromToRef
	{
		[Description("Выводить значения мультипликаторов только в дни их расчёта")]
		public bool OnlyUniqueValues { get; set; }

		#region ICompaniesAddress
		public string CodesAddress { get; set; }
		public TypedId[] Codes { get; set; }
		#endregion

		#region IFieldsSettings
		public string[] SelectedFields { get; set; }
		#endregion

		#region ICommandSettings
		public (Type CommandType, Type DependentCommand) CommandTypes { get; set; }
		#endregion

		#region IDefaultHeaderSettings
		public bool? WithTooltips { get; set; }
		public HeaderTypes? HeaderType { get; set; }
		#endregion

		#region IFullHeader
		public HeaderCaseEnum? HeaderCase { get; set; }
		public string SelectedFieldsAddress { get; set; }
		#endregion

		#region IDateFromToRef
		/// <summary>
		/// Both date addresses are created empty, so they are never null after construction.
		/// </summary>
		public ValueAddress<DateTime?> DateFromValueAddress { get; set; } = new ValueAddress<DateTime?>();
		public ValueAddress<DateTime?> DateToValueAddress { get; set; } = new ValueAddress<DateTime?>();
		#endregion
	}
}
