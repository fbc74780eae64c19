/*
 * Holds the options for a rating-actions request: a date range, the kind of object the actions are
 * for, three separate id sets, and the field and header output choices. Each reference-typed
 * option starts as a new instance, so a freshly built object has no null holders. A loaded file
 * with an explicit JSON null can still set one to null.
 */
using System;
using System.ComponentModel;
using Efir.DataHub.Models.Requests.V2.Rating;

namespace RennoTra.Models
{
	/// <summary>
	/// Settings for rating actions. RatingObjType selects whether the instrument, company or rating
	/// identifiers apply.
	/// </summary>
	public class RatingActionsSettings : BaseSettings, IDateFromToRef, IFullHeader
	{
		[Description("Включать региональные правительственные организации")]
		public bool IncludingGovOrg { get; set; }

		[Description("Показать последнее известное рейтинговое действие")]
		public ValueAddress<bool> ShowLastKnownRatings { get; set; } = new ValueAddress<bool>();

		[Description("Действия для")]
		public RatingObjType RatingObjType { get; set; }

		[Description("Идентификаторы инструментов")]
		public RatingActionsInstrumentsSettings InstrumentsSettings { get; set; } = new RatingActionsInstrumentsSettings();

		[Description("Идентификаторы компаний")]
		public RatingActionsCompaniesSettings CompaniesSettings { get; set; } = new RatingActionsCompaniesSettings();

		[Description("Идентификаторы рейтингов")]
		public GenericAddressSettings Ratings { get; set; } = new GenericAddressSettings();

		/// <summary>
		/// Roles are held as a value/address pair of strings, unlike the plain role id arrays in
		/// other settings.
		/// </summary>
		[Description("Роли")]
		public ValueAddress<string[]> RolesValueAddress { get; set; } = new ValueAddress<string[]>();

		/// <summary>
		/// Nested types give the instrument and company id sets distinct address interfaces, so
		/// each can be edited with its own picker.
		/// </summary>
		public class RatingActionsInstrumentsSettings : GenericAddressSettings, IInstrumentsAddress
		{
		}

		public class RatingActionsCompaniesSettings : GenericAddressSettings, ICompaniesAddress
		{
		}

		#region IDateFromToRef
		/// <summary>
		/// Both ends of the range start as empty holders with no date set, so the range is open
		/// until a value or address is supplied.
		/// </summary>
		public ValueAddress<DateTime?> DateFromValueAddress { get; set; } = new ValueAddress<DateTime?>();
		public ValueAddress<DateTime?> DateToValueAddress { get; set; } = new ValueAddress<DateTime?>();
		#endregion

		#region IFieldsSettings
		public string[] SelectedFields { get; set; }
		#endregion
		#region IDefaultHeaderSettings
		public bool? WithTooltips { get; set; }
		public HeaderTypes? HeaderType { get; set; }
		#endregion

		#region ICommandSettings
		/// <summary>
		/// Recorded as a pair of command types; nothing here reads them.
		/// </summary>
		public (Type CommandType, Type DependentCommand) CommandTypes { get; set; }
		#endregion

		#region IFullHeader
		public HeaderCaseEnum? HeaderCase { get; set; }
		public string SelectedFieldsAddress { get; set; }
		#endregion
	}
}
