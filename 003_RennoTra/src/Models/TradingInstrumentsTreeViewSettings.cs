/*
 * Holds the settings for the trading instruments tree view: ids, type ids and whether archived
 * instruments are included.
 */
namespace RennoTra.Models
{
	public class TradingInstrumentsTreeViewSettings: BaseSettings, ICommandSettings
	{
		public string[] Ids { get; set; }
		public string[] TypeIds { get; set; }
		public bool IncludeArchiveInstruments { get; set; }
	}
}
