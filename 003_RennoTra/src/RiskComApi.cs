/*
 * COM-visible facade for risk calculations and risk reference data. Most methods pass their
 * reflection info, this instance, a provider method and the raw COM arguments to MakeComCallAsync
 * and read a table result. The credit risk methods first turn a portfolio table back into
 * IRiskData rows. CalculateVarEs reads an Excel range itself, runs the provider call on a
 * thread-pool task and reports failures inside the returned table.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading.Tasks;

using Common;
using RennoTra.ComApi.Interfaces;
using RennoTra.Helpers;
using RennoTra.Providers;
using RennoTra.Common;
using RennoTra.Models;
using BridaZo.Common.CreditRisk;

namespace RennoTra
{
	/// <summary>
	/// Предоставляет доступ к методам контроллера Risk
	/// </summary>
	[Description("Предоставляет доступ к методам контроллера Risk")]
	[ClassInterface(ClassInterfaceType.None)]
	[ComVisible(true)]
	[Guid("2E0E5D5D-2498-46F3-A970-ECE9752A318F")]
	public class RiskComApi : BaseComApi, IRiskComApi
	{
		/// <summary>
		/// actualDate and creditQuality default through attributes to null and 1; isConsider214FZ
		/// has an ordinary default of true.
		/// </summary>
		[Description("Возвращает информацию о принадлежности компаний к инвестиционному классу в соответствии с рекомендациями \"Базель III\"")]
		public ITableResult CorpInvestClass(object codes, DateTime date, [Optional, DefaultParameterValue(null)] object actualDate, [Optional, DefaultParameterValue(1)] int creditQuality, bool isConsider214FZ = true)
			=> MethodBase.GetCurrentMethod().MakeComCallAsync(this, _riskComProvider.CorpInvestClassAsync, codes, date, actualDate, creditQuality, isConsider214FZ).GetTableResult();

		/// <summary>
		/// csvFileName, hasHeader and mapping are all required.
		/// </summary>
		[Description("Считывает портфель инструментов из CSV-файла в таблицу TableResult")]
		public ITableResult ParseCreditRiskPortfolio(string csvFileName, bool hasHeader, object mapping)
			=> MethodBase.GetCurrentMethod().MakeComCallAsync(this, _riskComProvider.ParseRiskPortfolioAsync, csvFileName, hasHeader, mapping).GetTableResult();

		/// <summary>
		/// Reads the provider's tuple, keeps only the risk value and returns 0 when it is null, so
		/// the groups are not used. recovery defaults to 0.35.
		/// </summary>
		[Description("Рассчитывает значение кредитного риска по портфелю в TableResult")]
		public double CalculateCreditRisk(ITableResult portfolio, double quantile, double defaultProb, double recovery = 0.35)
			=> MethodBase.GetCurrentMethod().MakeComCallAsync(this,
				(ITableResult p, double q, double d, double r) => _riskComProvider.CalculateCreditRiskAsync(RiskData(p), q, d, r),
				portfolio, quantile, defaultProb, recovery).GetValue<(double?, IEnumerable<CreditRisk710PGroup>)>().Item1 ?? 0;

		/// <summary>
		/// groupsCalculation, default 0, is forwarded to the provider; a null risk value becomes 0
		/// and the groups are returned as a table.
		/// </summary>
		[Description("Рассчитывает значение кредитного риска по портфелю в TableResult и возвращает список групп")]
		public ICreditRisk710P CalculateCreditRiskEx(ITableResult portfolio, double quantile, double defaultProb, double recovery = 0.35, int groupsCalculation = 0)
		{
			var (riskValue, groups) = MethodBase.GetCurrentMethod().MakeComCallAsync(this,
				(ITableResult p, double q, double d, double r, int g) => _riskComProvider.CalculateCreditRiskAsync(RiskData(p), q, d, r, g),
				portfolio, quantile, defaultProb, recovery, groupsCalculation).GetValue<(double?, IEnumerable<CreditRisk710PGroup>)>();
			return new CreditRisk710P { RiskValue = riskValue ?? 0, Groups = groups.GetTableResult() };
		}

		/// <summary>
		/// The rows of a portfolio table read by ParseCreditRiskPortfolio.
		/// </summary>
		private static IRiskData[] RiskData(ITableResult portfolio) => ((TableResult)portfolio).GetSource().OfType<IRiskData>().ToArray();

		/// <summary>
		/// Omitted attribute parameters become null for riskParams and edition and false for
		/// useFrozenDates and useCacheOnly.
		/// </summary>
		[Description("Возвращает риск-параметры инструментов на дату")]
		public ITableResult GetRiskParams(object typedIds, DateTime date, [Optional, DefaultParameterValue(null)] object riskParams, [Optional, DefaultParameterValue(false)] object useFrozenDates, [Optional, DefaultParameterValue(null)] string edition, [Optional, DefaultParameterValue(false)] object useCacheOnly)
			=> MethodBase.GetCurrentMethod().MakeComCallAsync(this, _riskComProvider.GetRiskParamsAsync, typedIds, date, riskParams, useFrozenDates, edition, useCacheOnly).GetTableResult();

		/// <summary>
		/// Served by the risk provider rather than the risk COM provider; both arguments are
		/// required.
		/// </summary>
		[Description("Получение коэффициента ликвидности для заданного инструмента на заданную дату")]
		public ITableResult GetLiquidityAdjustment(object instrumentTypedId, DateTime date)
			=> MethodBase.GetCurrentMethod().MakeComCallAsync(this, _riskProvider.GetLiquidityAdjustmentAsync, instrumentTypedId, date).GetTableResult();

		[Description("Расчет Value at Risk и Expected Shortfall портфеля на заданную дату")]
		public ITableResult CalculateVarEs(
			[Description("Ссылка на диапазон портфеля (объект Range, две колонки, первая - код инструмента, вторая - цена")] object portfolioRange, 
			[Description("Дата расчета")] DateTime date, 
			[Description("Доверительный уровень")] double alpha,
			[Description("Временной горизонт риска")] int tVar)
		{
			// Call info is prepared by hand here. ei is passed to GetTableResult on success and
			// carries the error message on failure.
			CallInfo ei = MethodBase.GetCurrentMethod().PrepareComCall(this, new object[] { portfolioRange, date, alpha, tVar });
			try
			{
				var range = new NetOffice.ExcelApi.Range(null, portfolioRange);

                // A range with any column count other than two is rejected before the provider is
                // called, and the exception is handled by the catch below.
                if (range.Columns.Count != 2)
                    throw new ArgumentException($"В указанном диапазоне {range.Columns.Count} колонок, должно быть 2", nameof(portfolioRange));

				// The Value of a multi-cell Excel range is a 2-D object array, which is sent to
				// CalulateVarEsAsync. The task runs on the thread pool and is waited on with
				// Result, and the RiskFactors column is then removed.
				return Task.Run(async () => await _riskComProvider.CalulateVarEsAsync((object[,])range.Value, date, alpha, tVar)).Result.GetTableResult(ei).WithoutColumns("RiskFactors");
			} 
			catch (Exception ex)
			{
                // Any exception, including one wrapped by Result or a failed cast of range.Value,
                // becomes an error table result instead of reaching the COM caller.
                ei.ErrorMsg = ex.FullMessage();
				Logger.Error(ei.ErrorMsg);
				return new TableResult(ei);
			}
		}

		/// <summary>
		/// date defaults to null and sourceName to 0 when omitted.
		/// </summary>
		[Description("Возвращает значение обесценения на заданную дату")]
		public ITableResult GetRuleHla(object instrumentIds, [Optional, DefaultParameterValue(null)] object date, [Optional, DefaultParameterValue(0)] object sourceName)
			=> MethodBase.GetCurrentMethod().MakeComCallAsync(this, _riskComProvider.GetRuleHlaAsync, instrumentIds, date, sourceName).GetTableResult();

		/// <summary>
		/// Apart from instrumentIds and date, every parameter has an ordinary C# default: funding
		/// and useFrozenDates are true, creditQuality is 1 and the rest are false or null. All of
		/// them are forwarded in order.
		/// </summary>
		[Description("Возвращает классификатор финансового инструмента и коэффициент риска для взвешивания в капитале")]
		public ITableResult GetCapitalAdequacyFinalized(object instrumentIds, [Optional, DefaultParameterValue(null)] object date, bool funding = true, bool useFrozenDates = true, object positionOpenDate = null, bool coveredBy646p = false, bool reorgPart = false, bool hasMarketRisk511p = false, bool hasRisk647p = false, bool non2732uDepos = false, bool notDerecognizedSecurities = false, int creditQuality = 1, bool hasDefault = false, bool isBlocked = false, bool isSecuredDebt = false, bool isExceededInvestLimit = false)
			=> MethodBase.GetCurrentMethod().MakeComCallAsync(this, _riskComProvider.GetCapitalAdequacyFinalizedAsync, instrumentIds, date, funding, useFrozenDates, positionOpenDate, coveredBy646p, reorgPart, hasMarketRisk511p, hasRisk647p, non2732uDepos, notDerecognizedSecurities, creditQuality, hasDefault, isBlocked, isSecuredDebt, isExceededInvestLimit).GetTableResult();

		/// <summary>
		/// instrumentTypedIds and date are both required.
		/// </summary>
		[Description("Возвращает границы коридоров рыночных доходностей и цен")]
		public ITableResult GetFiduciaryBoundaries(object instrumentTypedIds, object date)
			=> MethodBase.GetCurrentMethod().MakeComCallAsync(this, _riskComProvider.GetFiduciaryBoundariesAsync, instrumentTypedIds, date).GetTableResult();

		/// <summary>
		/// Serves every method in the class except GetLiquidityAdjustment.
		/// </summary>
		private readonly IRiskComProvider _riskComProvider = Container.Resolve<IRiskComProvider>();
		/// <summary>
		/// Used only by GetLiquidityAdjustment.
		/// </summary>
		private readonly IRiskProvider _riskProvider = Container.Resolve<IRiskProvider>();
	}
}
