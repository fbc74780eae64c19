using System;
using System.Collections.Generic;
using Efir.DataHub.Models.Requests.V2;

namespace DataHubAdapter
{
	/// <summary>
	/// Carries the paging fields itself so it can be used as a paged request; the calculation date
	/// defaults to today and the covenant option to 1.
	/// </summary>
	[Obsolete("До исправления #223016")]
	public class TestingRequestEx : Request, IPagedRequest
	{
		/// <summary>
		/// Идентификаторы инструментов
		/// </summary>
		public IEnumerable<long> FintoolIds { get; set; }

		/// <summary>
		/// Дата/время расчёта
		/// </summary>
		public System.DateTime? CalcDate { get; set; } = DateTime.Today;

		/// <summary>
		/// Параметры, которые будут рассчитываться
		/// </summary>
		public IEnumerable<int> TestCriteria { get; set; }

		/// <summary>
		/// Опция рассчёта ковенан по LCR/NSFR
		/// (0 рассчитывать по предыдущей отчётной дате, 1 - рассчитывать по дате, 2 - не рассчитывать)
		/// </summary>
		public int CovenantOption { get; set; } = 1;

		/// <summary>
		/// Номер страниц
		/// </summary>
		public int? pageNum { get; set; }
		/// <summary>
		/// Размер страница
		/// </summary>
		public int? pageSize { get; set; }
	}

}
