/*
 * COM-visible facade for clearing risk parameters. The market-risk and indicative-rate methods use
 * the MOEX provider with an optional fintoolId and date. The two percent-risk methods use a
 * separate provider and need a code and a date range. All of them pass through MakeComCallAsync
 * and return table results.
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
	/// Предоставляет доступ к методам НКЦ
	/// </summary>
	[Description("Предоставляет доступ к методам НКЦ")]
	[ClassInterface(ClassInterfaceType.None)]
	[ComVisible(true)]
	[Guid("FA98A561-BDD8-4D57-805B-37BDAF2355D0")]
	public class NccComApi : BaseComApi, INccComApi
	{
		/// <summary>
		/// Serves the five market-risk and indicative-rate methods.
		/// </summary>
		private readonly IMoexComProvider _provider = Container.Resolve<IMoexComProvider>();
		/// <summary>
		/// Used only by GetPercentRiskCurrency and GetPercentRiskFond.
		/// </summary>
		private readonly INccComProvider _nccProvider = Container.Resolve<INccComProvider>();

		/// <summary>
		/// Both arguments may be left out and then reach the call helper as null; the other
		/// fintoolId and date methods behave the same way.
		/// </summary>
		[Description("Динамические риск-параметры рыночных рисков на валютном рынке, НКЦ")]
		public ITableResult GetMarketRiskCurrency(object fintoolId = null, object date = null)
			=> MethodBase.GetCurrentMethod().MakeComCallAsync(this, _provider.GetNccMarketRiskCurrencyAsync, fintoolId, date).GetTableResult();

		[Description("Динамические риск-параметры рыночных рисков на фондовом рынке, НКЦ")]
		public ITableResult GetMarketRiskFond(object fintoolId = null, object date = null)
			=> MethodBase.GetCurrentMethod().MakeComCallAsync(this, _provider.GetNccMarketRiskFondAsync, fintoolId, date).GetTableResult();

		[Description("Индикативные ставки риска валютного рынка, НКЦ")]
		public ITableResult GetIndicativeRiskCurrency(object fintoolId = null, object date = null)
			=> MethodBase.GetCurrentMethod().MakeComCallAsync(this, _provider.GetNccIndicativeRiskCurrencyAsync, fintoolId, date).GetTableResult();

		[Description("Индикативные ставки риска фондового рынка, НКЦ")]
		public ITableResult GetIndicativeRiskFond(object fintoolId = null, object date = null)
			=> MethodBase.GetCurrentMethod().MakeComCallAsync(this, _provider.GetNccIndicativeRiskFondAsync, fintoolId, date).GetTableResult();

		[Description("Индикативные ставки риска срочного рынка, НКЦ")]
		public ITableResult GetIndicativeRiskFutures(object fintoolId = null, object date = null)
			=> MethodBase.GetCurrentMethod().MakeComCallAsync(this, _provider.GetNccIndicativeRiskFuturesAsync, fintoolId, date).GetTableResult();

		/// <summary>
		/// startDate and endDate are required DateTime values, so COM callers cannot skip them;
		/// code is passed as a string.
		/// </summary>
		[Description("Динамические риск-параметры процентных рисков на валютном рынке")]
		public ITableResult GetPercentRiskCurrency(string code, DateTime startDate, DateTime endDate)
			=> MethodBase.GetCurrentMethod().MakeComCallAsync(this, _nccProvider.GetPercentRiskCurrencyAsync, code, startDate, endDate).GetTableResult();

		/// <summary>
		/// Has the same shape as GetPercentRiskCurrency but is sent to GetPercentRiskFondAsync.
		/// </summary>
		[Description("Динамические риск-параметры рыночных рисков на фондовом рынке")]
		public ITableResult GetPercentRiskFond(string code, DateTime startDate, DateTime endDate)
			=> MethodBase.GetCurrentMethod().MakeComCallAsync(this, _nccProvider.GetPercentRiskFondAsync, code, startDate, endDate).GetTableResult();
	}
}
