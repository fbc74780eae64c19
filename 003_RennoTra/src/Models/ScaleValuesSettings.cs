/*
 * Holds the scale values settings, which carry only a date held in a value address.
 */
using System;
using System.ComponentModel;

namespace RennoTra.Models
{
	public class ScaleValuesSettings : BaseUniversalSettings
	{
		[Description("Дата актуальности")]
		public ValueAddress<DateTime?> DateValueAddress { get; set; } = new ValueAddress<DateTime?>();
	}
}
