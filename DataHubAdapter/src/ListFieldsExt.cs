using Efir.DataHub.Models;
using Efir.DataHub.Models.Models.Indicator;
using Efir.DataHub.Models.Models.Rating;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DataHubAdapter
{
	// ReSharper disable once UnusedType.Global
	public static class ListFieldsExt
	{
		/// <summary>
		/// Возвращает признак, что запись активна
		/// </summary>
		/// <param name="listFields"></param>
		/// <returns></returns>
		public static bool IsActive(this ListFields listFields) => listFields.status == "T";

		/// <summary>
		/// Возвращает строку для фильтра
		/// </summary>
		/// <param name="selectedRatings"></param>
		/// <returns></returns>
		public static string GetRatingIdsFilter<T>(this IEnumerable<T> selectedRatings) where T: ListRatingsFields => selectedRatings
				.OrderBy(v => v.id)
			.Select(r => r.id)
			.CreateInFilter("id_rating", false);
	}
}
