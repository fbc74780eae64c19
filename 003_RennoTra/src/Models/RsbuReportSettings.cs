/*
 * Describes an accounting-report request for companies over chosen quarters. The company set comes
 * from the inherited address settings, alongside the field, header and layout choices.
 */
using Newtonsoft.Json;
using System;
using System.ComponentModel;

namespace RennoTra.Models
{
	/// <summary>
	/// Settings for accounting reports by company over the selected quarters.
	/// </summary>
	public class RsbuReportSettings : GenericAddressSettings, ICompaniesAddress, IFullHeader
	{
		#region IFieldsSettings
		public string[] SelectedFields { get; set; }
		#endregion
		#region IDefaultHeaderSettings
		public bool? WithTooltips { get; set; }
		public HeaderTypes? HeaderType { get; set; }
		#endregion

		#region ICommandSettings
		public (Type CommandType, Type DependentCommand) CommandTypes { get; set; }
		#endregion

		#region IFullHeader
		public string SelectedFieldsAddress { get; set; }
		#endregion
		/// <summary>
		/// No default, so this stays null until it is set or loaded.
		/// </summary>
		[Description("Кварталы")]
		public DateTime[] Quarters { get; set; }

		public TableLayout TableLayout { get; set; }
		public HeaderCaseEnum? HeaderCase { get; set; }
	}
}
