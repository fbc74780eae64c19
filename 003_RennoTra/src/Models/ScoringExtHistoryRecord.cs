/*
 * Extends ScoringExtForecastBase with identity fields (code, fininstId, INN, OGRN), sector and
 * source, last-reported and update dates, and an integer is_filtered flag. It does not implement
 * IRequestedCode.
 */
using Efir.DataHub.Models.Models;
using Efir.DataHub.Models.Models.Emitent;
using RennoTra.EfirFunctions;
using System;

namespace RennoTra.Models
{
	public class ScoringExtHistoryRecord : ScoringExtForecastBase
	{
		public string code { get; set; }
		public long fininstId { get; set; }
		public string inn { get; set; }
		public string ogrn { get; set; }
		public string sector { get; set; }
		public string source { get; set; }
		public DateTime? last_reported_date { get; set; }
		public DateTime? update_date { get; set; }
		public int is_filtered { get; set; }
	}
}
