/*
 * COM-visible facade over the Mifid provider for trade statistics and filter characteristics by
 * instrument code. Each method passes its reflection info, this instance, a provider method and
 * the raw arguments to MakeComCallAsync and returns a table result.
 */
using System.ComponentModel;
using System.Runtime.InteropServices;

using RennoTra.ComApi.Interfaces;

using RennoTra.Providers;
using System;
using System.Reflection;
using RennoTra.Common;
using RennoTra.Helpers;

namespace RennoTra
{
	/// <summary>
	/// Предоставляет доступ к методам контроллера <see cref="T:Mifid"/>
	/// </summary>
	[Description("Предоставляет доступ к методам контроллера Mifid")]
	[ClassInterface(ClassInterfaceType.None)]
	[ComVisible(true)]
	[Guid("1E0CC1C0-464D-4848-AFBD-B1326DF51789")]
	public class MifidComApi : BaseComApi, IMifidComApi
	{
		private readonly IMifidComProvider _provider = Container.Resolve<IMifidComProvider>();

		/// <summary>
		/// tradeDateStart is a required DateTime, while the other dates are loose objects that may
		/// be left out. useRestoredVolumes defaults to true and useFilters to false.
		/// </summary>
		[Description("Возвращает статистику сделок за указанный период времени")]
		public ITableResult GetTradeStatsAggregated(object codes, DateTime tradeDateStart, object tradeDateEnd = null, object actualOnDate = null, object tradeGroupCode = null, bool useFilters = false, bool useRestoredVolumes = true)
			=> MethodBase.GetCurrentMethod().MakeComCallAsync(this, _provider.GetTradeStatsAggregatedAsync, codes, tradeDateStart, tradeDateEnd, actualOnDate, tradeGroupCode, useFilters, useRestoredVolumes).GetTableResult();

		[Description("Возвращает характеристики фильтров")]
		public ITableResult GetTradeFilters(object codes, DateTime tradeDateStart, object tradeDateEnd = null, object actualOnDate = null)
			=> MethodBase.GetCurrentMethod().MakeComCallAsync(this, _provider.GetTradeFiltersAsync, codes, tradeDateStart, tradeDateEnd, actualOnDate).GetTableResult();

		/// <summary>
		/// Takes the same arguments as GetTradeStatsAggregated but asks the provider for values per
		/// calendar day instead of one aggregate.
		/// </summary>
		[Description("Возвращает торговые статистики по календарным дням")]
		public ITableResult GetTradeStatsByDays(object codes, DateTime tradeDateStart, object tradeDateEnd = null, object actualOnDate = null, object tradeGroupCode = null, bool useFilters = false, bool useRestoredVolumes = true)
			=> MethodBase.GetCurrentMethod().MakeComCallAsync(this, _provider.GetTradeStatsByDaysAsync, codes, tradeDateStart, tradeDateEnd, actualOnDate, tradeGroupCode, useFilters, useRestoredVolumes).GetTableResult();

		/// <summary>
		/// Needs only the codes; no date arguments are involved.
		/// </summary>
		[Description("Возвращает перечень бумаг с указанием самых ранних торговых дней, по которым есть статистика")]
		public ITableResult GetTradeStatStartDates(object codes)
			=> MethodBase.GetCurrentMethod().MakeComCallAsync(this, _provider.GetTradeStatStartDatesAsync, codes).GetTableResult();
	}
}
