/*
 * Holds the settings for the professional participants request. The license date and the
 * participant type are kept in value addresses. The older Date and ParticipantType properties only
 * read and write through those addresses.
 */
using Newtonsoft.Json;
using System;
using System.ComponentModel;

namespace RennoTra.Models
{
	public class ProfParticipantsSettings : BaseUniversalSettings
    {
		[Obsolete("Устарело после 2.25.0825.7")]
		public DateTime? Date { get => DateValueAddress?.Value; set => DateValueAddress.Value = value ?? DateTime.Today; }

		[Obsolete("Устарело после 2.25.0825.7")]
		public int? ParticipantType { get => ParticipantTypeValueAddress?.Value; set => ParticipantTypeValueAddress.Value = value; }

		#region cmd
		[JsonIgnore]
		[Description("Выгрузить на лист справочник типов профучастников")]
		public Action ProfParticipantsTypes { get; set; }
		#endregion

		[Description("Дата действия лицензии")]
		[ControlType(Models.ControlType.DateRefWithoutCheckBox)]
		public ValueAddress<DateTime?> DateValueAddress { get; set; } = new ValueAddress<DateTime?>(DateTime.Today);

		[Description("Тип профучастника")]
		[ControlInitializer(typeof(IProfParticipantsTypesInitializer))]
		[ControlType(Models.ControlType.NullableComboRef)]
		public ValueAddress<int?> ParticipantTypeValueAddress { get; set; } = new ValueAddress<int?>();
    }
}
