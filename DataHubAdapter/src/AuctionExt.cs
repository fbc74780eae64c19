using System;
using Efir.DataHub.Models.Models.Auction;

namespace DataHubAdapter
{
	/// <summary>
	/// Расширение объекта отбора аукционов
	/// </summary>
	internal static class AuctionExt
	{
		/// <summary>
		/// Применяет к периоду аукциона расчет фильтра с учетом начала и окончания размещения
		/// </summary>
		/// <param name="period">Отборе дат</param>
		/// <returns></returns>
		public static string GetAuctionPeriodFilter(this (DateTime StartDate, DateTime? EndDate) period)
		{
			// Dates are written as yyyy-MM-dd between # marks, the form the filter expects.
			var begStart = period.StartDate.ToString("yyyy-MM-dd");
			var endEnd   = period.EndDate?.ToString("yyyy-MM-dd");

			// Without an end date, any row whose placement begins or ends on or after the start
			// matches.
			if (!period.EndDate.HasValue)
				return $"begdist_date >= #{begStart}# or enddist_date >= #{begStart}#";
			// With an end date, a row matches if its placement start or its placement end falls
			// inside the period, both bounds inclusive.
			return $"begdist_date >= #{begStart}# and begdist_date <= #{endEnd}# " +
			       $"or enddist_date >= #{begStart}# and enddist_date <= #{endEnd}#";
		}

		/// <summary>
		/// Применяет к периоду аукциона расчет фильтра с учетом начала и окончания размещения
		/// </summary>
		/// <param name="period">Отборе дат</param>
		/// <returns></returns>
		public static string GetDfaAuctionPeriodFilter(this (DateTime StartDate, DateTime? EndDate) period)
		{
			// Same rule as the general auction filter, but field names come from DfaAuctionsFields
			// through nameof, so renaming a field changes the filter text.
			var begStart = period.StartDate.ToString("yyyy-MM-dd");
			var endEnd   = period.EndDate?.ToString("yyyy-MM-dd");

			if (!period.EndDate.HasValue)
				return $"{nameof(DfaAuctionsFields.beginDistDate)}  >= #{begStart}# or {nameof(DfaAuctionsFields.endDistDate)} >= #{begStart}#";
			
			return $"{nameof(DfaAuctionsFields.beginDistDate)} >= #{begStart}# and {nameof(DfaAuctionsFields.beginDistDate)}  <= #{endEnd}# " +
			       $"or {nameof(DfaAuctionsFields.endDistDate)} >= #{begStart}# and {nameof(DfaAuctionsFields.endDistDate)} <= #{endEnd}#";
		}
	}
}
