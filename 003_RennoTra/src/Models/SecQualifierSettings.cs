/*
 * Holds the security qualifier settings, which carry only a depth level.
 */
using System.ComponentModel;

namespace RennoTra.Models
{
	public class SecQualifierSettings : BaseSettings, ICommandSettings
	{
		[Description("Детализация (0, 1, 2)")]
		public int Depth { get; set; } = 3;
	}
}
