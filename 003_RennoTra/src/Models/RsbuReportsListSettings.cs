/*
 * Holds output options for listing companies' accounting reports: the inherited company set, plus
 * fields, header style, start cell and command pair, none with defaults.
 */
using System;

namespace RennoTra.Models
{
	/// <summary>
	/// Lists available accounting reports for the given companies.
	/// </summary>
	public class RsbuReportsListSettings : GenericAddressSettings, ICompaniesAddress, IFullHeader
	{
		public string SelectedFieldsAddress { get; set; }
		public string[] SelectedFields { get; set; }
		public bool? WithTooltips { get; set; }
		public HeaderTypes? HeaderType { get; set; }
		public HeaderCaseEnum? HeaderCase { get; set; }
		public string FirstCellAddress { get; set; }
		public (Type CommandType, Type DependentCommand) CommandTypes { get; set; }
	}
}
