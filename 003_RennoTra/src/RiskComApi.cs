using System;
using System.ComponentModel;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading.Tasks;

using Common;
using RennoTra.ComApi.Interfaces;
using RennoTra.Helpers;
using RennoTra.Providers;
using RennoTra.Common;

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
		/// Runs the provider call synchronously, blocking the caller. Any failure, including a
		/// wrong column count, comes back as an error table, not as a COM exception.
		/// </summary>
		[Description("Расчет Value at Risk и Expected Shortfall портфеля на заданную дату")]
		public ITableResult CalculateVarEs(
			[Description("Ссылка на диапазон портфеля (объект Range, две колонки, первая - код инструмента, вторая - цена")] object portfolioRange, 
			[Description("Дата расчета")] DateTime date, 
			[Description("Доверительный уровень")] double alpha,
			[Description("Временной горизонт риска")] int tVar)
		{
			// Records the arguments so that errors and the result table carry the call context.
			CallInfo ei = MethodBase.GetCurrentMethod().PrepareComCall(this, new object[] { portfolioRange, date, alpha, tVar });
			try
			{
				// Wraps the raw COM Range object handed in by the workbook.
				var range = new NetOffice.ExcelApi.Range(null, portfolioRange);

                // The portfolio must be exactly two columns: instrument code and price.
                if (range.Columns.Count != 2)
                    throw new ArgumentException($"В указанном диапазоне {range.Columns.Count} колонок, должно быть 2", nameof(portfolioRange));

				// The async call runs on the thread pool and is waited on with .Result, so the
				// Excel thread blocks until it finishes. The RiskFactors column is dropped from
				// the output. The cast assumes a multi-cell range; a single cell would not yield
				// object[,].
				return Task.Run(async () => await _riskComProvider.CalulateVarEsAsync((object[,])range.Value, date, alpha, tVar)).Result.GetTableResult(ei).WithoutColumns("RiskFactors");
			} 
			catch (Exception ex)
			{
                // The full exception message, inner ones included, is stored and logged, and then
                // returned in the table.
                ei.ErrorMsg = ex.FullMessage();
				Logger.Error(ei.ErrorMsg);
				return new TableResult(ei);
			}
		}

		private readonly IRiskComProvider _riskComProvider = Container.Resolve<IRiskComProvider>();
		private readonly IRiskProvider _riskProvider = Container.Resolve<IRiskProvider>();
	}
}
