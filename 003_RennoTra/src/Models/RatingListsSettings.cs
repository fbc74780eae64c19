/*
 * Holds the rating list settings, which carry only a date held in a value address.
 */
using System;
using System.ComponentModel;

namespace RennoTra.Models
{
	public class RatingListsSettings : BaseUniversalSettings
	{
		[Description("Дата актуальности")]
		public ValueAddress<DateTime?> Date { get; set; } = new ValueAddress<DateTime?>();
	}
}
