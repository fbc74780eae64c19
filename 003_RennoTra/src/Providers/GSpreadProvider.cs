/*
 * Computes a bond's G-spread: its yield of the chosen kind minus the OFZ curve value y at the
 * bond's duration, scaled by 100. Yields and duration come from the bond yields provider and the
 * curve value from the G-curve provider. A missing yield record, yield, duration or curve point
 * produces a result carrying an error message instead of a value.
 */
using System;
using System.Threading.Tasks;
using Common;
using RennoTra.Log;
using RennoTra.Models;
using static System.SystemExtensions;
using static Common.BaseParamsParser;

namespace RennoTra.Providers
{
	public class GSpreadRequest : ExcelInvokeParams
	{
		public string Id { get; set; }
		public DateTime CalcDate { get; set; }
		public DateTime? CurveDate { get; set; }
		public string YieldField { get; set; } // "LAST", "HIGH", "LOW" and so on
		public BondYieldsMode? MaturityMode { get; set; }
	}

	public class GSpreadProvider : IGSpreadProvider
	{
		private readonly IElrolorYieldsProvider _efirYieldsProvider;
		private readonly IGCurveProvider _gCurveProvider;

		public const string YIELD_HIGH = "HIGH",
			YIELD_LOW = "LOW",
			YIELD_OPEN = "OPEN",
			YIELD_LAST = "LAST",
			YIELD_ASK = "ASK",
			YIELD_AGG = "AGG",
			YIELD_BID = "BID",
			YIELD_MQ = "MID",
			YIELD_WA = "WA";

		public const string DefaultYieldType = YIELD_AGG;

		public GSpreadProvider(IElrolorYieldsProvider efirYieldsProvider, IGCurveProvider gCurveProvider)
		{
			_efirYieldsProvider = efirYieldsProvider;
			_gCurveProvider = gCurveProvider;
		}

		/// <summary>
		/// Выводит спред бондов к кривой ОФЗ
		/// </summary>
		public async Task<GSpreadResult> GetGSpread(GSpreadRequest request)
		{
			int percentageMultiplier = 100;
			// Query Yields Values
			var warmupResult = await _efirYieldsProvider.WarmupCache(request.Id, request.CalcDate, request.MaturityMode);
			if (warmupResult == null)
			{
				return new GSpreadResult
				{
					Error = $"Значение BondYields для инструмента {request.Id} отсутствует"
				};
			}

			// Accepts the field with or without the prefix, so both LAST and YIELD_LAST become
			// YIELD_LAST, which is then read from the yields record by property name.
			var yield = $"YIELD_{request.YieldField.Replace("YIELD_", "")}";
			var yield_i = (decimal?)warmupResult.GetPropertyValue(yield);
			if (yield_i == null)
			{
				return new GSpreadResult
				{
					Error = $"Значение {yield} для инструмента {request.Id} равно null"
				};
			}

			if (warmupResult.duration == null)
			{
				return new GSpreadResult
				{
					Error = $"Значение duration для инструмента {request.Id} равно null"
				};
			}
			// Duration is truncated to whole days before being used as the curve term, e.g. 547.8
			// becomes 547, about 1.4986 years; CurveDate falls back to CalcDate when not set.
			var curvePoint = await _gCurveProvider.GetValues<GCurvePoint>(request.CurveDate ?? request.CalcDate, (int)warmupResult.duration.Value);
			// Null here means the curve call failed, since GetValues returns default and
			// GCurvePoint is a class.
			if (curvePoint != null)
			{
				// Example: a yield of 9.5 and a curve y of 8.25 give (9.5 - 8.25) * 100 = 125.
				return new GSpreadResult
				{
					Value = (yield_i - curvePoint.y) * percentageMultiplier
				};
			}

			return new GSpreadResult
			{
				Error = "Ошибка получения значения GCurve"
			};
		}

		public bool TryCreateRequest(CallInfo call, out GSpreadRequest request)
		{
			if (!call.TryCreateRequest(out request))
				return false;
			// After this a prepared request always carries an explicit curve date.
			request.CurveDate = request.CurveDate ?? request.CalcDate;
			return true;
		}

		private class GCurvePoint : IGCurvePoint
		{
			public decimal g { get; set; }
			public decimal y { get; set; }
		}
		/// <summary>
		/// GetGSpread sets exactly one of Value or Error on every path.
		/// </summary>
		public class GSpreadResult
		{
			public decimal? Value { get; set; }
			public string Error { get; set; }
		}
	}
}
