/*
 * COM-visible facade over three providers for exchange data: official results and snapshots,
 * derivative lists and parameters, and clearing risk values. Most methods pass their reflection
 * info, this instance, a provider method and the raw COM arguments to MakeComCallAsync and return
 * a table result. ValidatePfiCode instead records telemetry and calls its provider synchronously.
 * The three provider fields sit at the end of the class but are resolved at construction.
 */
using System;
using System.ComponentModel;
using System.Reflection;
using System.Runtime.InteropServices;

using RennoTra.ComApi.Interfaces;
using RennoTra.Common;
using RennoTra.Helpers;
using RennoTra.Models;
using RennoTra.Providers;

namespace RennoTra
{
	/// <summary>
	/// Предоставляет доступ к методам контроллера <see cref="T:MOEX"/>
	/// </summary>
	[Description("Предоставляет доступ к методам контроллера MOEX")]
	[ClassInterface(ClassInterfaceType.None)]
	[ComVisible(true)]
	[Guid("3985F160-EEEF-4A00-90F0-8C37E8CA41C2")]
	public class MoexComApi : BaseComApi, IMoexComApi
	{
		/// <summary>
		/// Object parameters with a non-null default use Optional with DefaultParameterValue,
		/// because C# allows only null as the default of an object parameter. This is how
		/// tradingSession becomes 2 when a COM caller leaves it out.
		/// </summary>
		[Description("Возвращает официальные итоги торгов")]
		public ITableResult GetMoexTradeHistory(string engine, string market, [Optional][DefaultParameterValue(null)] object boards, [Optional][DefaultParameterValue(null)] object dateFrom, [Optional][DefaultParameterValue(null)] object dateTo, [Optional][DefaultParameterValue(2)] object tradingSession)
			=> MethodBase.GetCurrentMethod().MakeComCallAsync(this, _officialProvider.GetMoexTradeHistoryAsync, engine, market, boards, dateFrom, dateTo, tradingSession).GetTableResult();

		/// <summary>
		/// session is an enum that defaults to TradingSession.All; dateFrom is required and dateTo
		/// may be left out.
		/// </summary>
		[Description("Официальные итоги Мосбиржи по инструментам")]
		public ITableResult GetMoexOfficialResult(object instrumentTypedIds, object boardId, object dateFrom, object dateTo = null, TradingSession session = TradingSession.All)
			=> MethodBase.GetCurrentMethod().MakeComCallAsync(this, _officialProvider.GetMoexOfficialResultByIdsAsync, instrumentTypedIds, boardId, dateFrom, dateTo, session).GetTableResult();

		/// <summary>
		/// engine, market and instrumentIds are required and passed through as given; boardIds may
		/// be left out.
		/// </summary>
		[Description("Возвращает срез текущего состояния торгов из основных режимов торгов по акциям, облигациям, фьючерсам, валюте и индексам")]
		public ITableResult GetCurrentSnapshot(string engine, string market, object instrumentIds, object boardIds = null)
			=> MethodBase.GetCurrentMethod().MakeComCallAsync(this, _officialProvider.GetMoexCurrentSnapshotAsync, engine, market, instrumentIds, boardIds).GetTableResult();

		/// <summary>
		/// derivativeType defaults to 0 through the attribute pair, since an object parameter
		/// cannot have a numeric C# default.
		/// </summary>
		[Description("Возвращает справочник Базовых Активов ПФИ Мосбиржи")]
		public ITableResult DerivativeBaseAssets([Optional][DefaultParameterValue(null)] object dateFrom, [Optional][DefaultParameterValue(null)] object dateTo, [Optional][DefaultParameterValue(0)] object derivativeType)
			=> MethodBase.GetCurrentMethod().MakeComCallAsync(this, _moexComProvider.GetDerivativeBaseAssetsAsync, dateFrom, dateTo, derivativeType).GetTableResult();

		[Description("Возвращает справочник фьючерсов Мосбиржи")]
		public ITableResult GetFuturesList(object expirationDateMin = null, object expirationDateMax = null, object baseAssets = null)
			=> MethodBase.GetCurrentMethod().MakeComCallAsync(this, _moexComProvider.GetFuturesListAsync, expirationDateMin, expirationDateMax, baseAssets).GetTableResult();

		/// <summary>
		/// baseAssetsCategory defaults to 0 through attributes, while baseAssets uses an ordinary
		/// null default.
		/// </summary>
		[Description("Возвращает справочник опционов Мосбиржи")]
		public ITableResult GetOptionsList([Optional][DefaultParameterValue(null)] object startDate, [Optional][DefaultParameterValue(null)] object endDate, [Optional][DefaultParameterValue(0)] object baseAssetsCategory, object baseAssets = null)
			=> MethodBase.GetCurrentMethod().MakeComCallAsync(this, _moexComProvider.GetOptionsListAsync, startDate, endDate, baseAssetsCategory, baseAssets).GetTableResult();

		/// <summary>
		/// moexPriceType defaults to 0 when omitted; instrumentCodes and date are required.
		/// </summary>
		[Description("Возвращает параметры производных финансовых инструментов.")]
		public ITableResult GetPfiParams(object instrumentCodes, object date, [Optional][DefaultParameterValue(0)] object moexPriceType)
			=> MethodBase.GetCurrentMethod().MakeComCallAsync(this, _moexComProvider.GetPfiParamsAsync, instrumentCodes, date, moexPriceType).GetTableResult();

		[Description("Возвращает расчетные параметры опционов на заданную дату")]
		public ITableResult GetOptionValues(object optionCodes, object date)
			=> MethodBase.GetCurrentMethod().MakeComCallAsync(this, _moexComProvider.GetOptionValuesAsync, optionCodes, date).GetTableResult();

		/// <summary>
		/// calcDate is optional here, unlike date in GetOptionValues.
		/// </summary>
		[Description("Возвращает параметры опционов")]
		public ITableResult GetOptionParams(object optionCodes, object calcDate = null)
			=> MethodBase.GetCurrentMethod().MakeComCallAsync(this, _moexComProvider.GetOptionParamsAsync, optionCodes, calcDate).GetTableResult();

		[Description("Возвращает статистические параметры по ключевым срокам срочного рынка, НКЦ")]
		public ITableResult GetNccStatParamsFutures(object instrumentTypedIds = null, object startDate = null, object endDate = null)
			=> MethodBase.GetCurrentMethod().MakeComCallAsync(this, _moexComProvider.GetNccStatParamsFuturesAsync, instrumentTypedIds, startDate, endDate).GetTableResult();

		/// <summary>
		/// Every filter is optional; with none given, the call helper receives only nulls.
		/// </summary>
		[Description("Возвращает краткое описание ценных бумаг фондового рынка")]
		public ITableResult GetStocks(object instrumentTypedIds = null, object primaryBoardIds = null, object isTraded = null, object instrumentTypes = null, object instrumentBoardGroupIds = null)
			=> MethodBase.GetCurrentMethod().MakeComCallAsync(this, _moexComProvider.GetStocksAsync, instrumentTypedIds, primaryBoardIds, isTraded, instrumentTypes, instrumentBoardGroupIds).GetTableResult();

		[Description("Возвращает описание режимов торгов (boards) ценных бумаг фондового рынка")]
		public ITableResult GetStockBoards(object instrumentTypedIds = null, object isPrimary = null, object listedFrom = null, object listedTo = null, object isTraded = null, object currencyIds = null)
			=> MethodBase.GetCurrentMethod().MakeComCallAsync(this, _moexComProvider.GetStockBoardsAsync, instrumentTypedIds, isPrimary, listedFrom, listedTo, isTraded, currencyIds).GetTableResult();

		/// <summary>
		/// Served by the fond market rates provider and not the MOEX provider; date and array are
		/// both required.
		/// </summary>
		[Description("Значения динамических риск-параметров для оценки рыночных рисков по заданным инструментам")]
		public ITableResult GetNccMarketRisk(object date, object array)
			=> MethodBase.GetCurrentMethod().MakeComCallAsync(this, _fondMarketRatesProvider.GetNccMarketRiskAsync, date, array).GetTableResult();

		/// <summary>
		/// quantity, range and depth are plain ints with the defaults 0, 3 and 90 and are passed on
		/// unchanged.
		/// </summary>
		[Description("Рыночные риски по заданным инструментам (НКЦ)")]
		public ITableResult GetFondMarketRates(object instrumentTypedIds, object date, int quantity = 0, int range = 3, int depth = 90)
			=> MethodBase.GetCurrentMethod().MakeComCallAsync(this, _fondMarketRatesProvider.GetFondMarketRatesAsync, instrumentTypedIds, date, quantity, range, depth).GetTableResult();

		/// <summary>
		/// Calls the provider directly, not through MakeComCallAsync, so an exception from
		/// ValidatePfiCode reaches the COM caller. Telemetry is recorded before the call.
		/// </summary>
		[Description("Валидирует код ПФИ")]
		public int ValidatePfiCode(
			[Description("Код ПФИ")] string code)
		{
			Telemetry.AddCOMRecord(MethodBase.GetCurrentMethod(), TemplatesTelemetry);
			var result = _moexComProvider.ValidatePfiCode(code);
			// None is reported as UnsupportedContractType, so callers never get the None code;
			// every other DerivativeType is returned as its int value.
			return result == RennoTra.Models.DerivativeType.None ? (int)RennoTra.Models.DerivativeType.UnsupportedContractType : (int)result;
		}

		/// <summary>
		/// Serves the trade history, official result and current snapshot methods.
		/// </summary>
		private readonly IMoexOfficialResultProvider _officialProvider = Container.Resolve<IMoexOfficialResultProvider>();
		/// <summary>
		/// Serves the derivative, futures, option, NCC statistics, stock and board methods, and
		/// ValidatePfiCode.
		/// </summary>
		private readonly IMoexComProvider _moexComProvider = Container.Resolve<IMoexComProvider>();
		/// <summary>
		/// Used only by GetNccMarketRisk and GetFondMarketRates.
		/// </summary>
		private readonly IFondMarketRatesProvider _fondMarketRatesProvider = Container.Resolve<IFondMarketRatesProvider>();
	}
}
