/*
 * Exposes an Excel function that returns one point of the zero-coupon government bond yield curve
 * for a curve date and a term in days. The arguments are parsed to typed values up front. The
 * point is then fetched from the provider by blocking on an async call. The point-type argument
 * chooses which of the point's two values is returned.
 */
using System;
using System.Reflection;
using System.Threading.Tasks;
using DataHubAdapter;
using RennoTra.Providers;
using ExcelDna.Integration;
using Common;
using RennoTra.Commands;
using RennoTra.EfirFunctions;

namespace RennoTra.ElrolorFunctions;

/// <summary>
/// Функция получения информации по бескупонной кривой доходности.
/// Выводит точку G-curve в указанную дату на указанную дату.
/// </summary>
internal class GCurveFunction: BaseFunction {
    private readonly IGCurveProvider _gCurveProvider;
    
    public GCurveFunction(FunctionRequirements requirements, IGCurveProvider gCurveProvider) : base(requirements) {
        _gCurveProvider = gCurveProvider;
    }

    /// <summary>
    /// Selects the returned value: g maps to GCurvePoint.g and y to GCurvePoint.y, with g as the
    /// argument default.
    /// </summary>
    internal enum PointType {
        g, // ставка
        y // доходность
    }
    [ExcelFunction(Description = "Расчет точки G-curve Мосбиржи", 
         Category = "BRIDAZO Functions", IsVolatile = false)]
    public object GCurve(
        [RennoTraArgument(Type = typeof(DateTime), Name = "Date", Description = "Дата кривой")]
        object date,
        [RennoTraArgument(Type = typeof(double), Name = "Days", Description = "Срок в днях")]
        object days,
        [RennoTraArgument(Default = PointType.g, Name = "Point type", Description = "Тип значения точки: g - G(t) (по умолчанию), y - Y(t)")]
        object pointType) {
        // Arguments are parsed to the types declared in RennoTraArgument, so date and days are
        // read back already typed below.
        CallInfo prepared = PrepareParsedCall(MethodBase.GetCurrentMethod(), date, days, pointType);
        // A preparation error here is passed through ErrorReport rather than returned directly.
        if (prepared.HasError) return ErrorReport(prepared);

        return ReturnCall(prepared, () => {
            var dateParsed = prepared.ArgValue<DateTime>(nameof(date));
            var daysParsed = prepared.ArgValue<double>(nameof(days));
            
            // Blocks on the async provider call through Task.Run so that a plain value can be
            // returned from the synchronous callback.
            var gCurve = Task.Run(async () => await _gCurveProvider.GetValues<GCurvePoint>(dateParsed, daysParsed)).Result;

            // A null point from the provider becomes a generic error with a fixed message instead
            // of a number.
            if (gCurve == null) return GenericError(prepared, $"Ошибка получения параметров кривой бескупонной доходности государственных облигаций");

            switch (prepared.ArgValue<PointType>(nameof(pointType))) {
                case PointType.g:
                    return gCurve.g;
                case PointType.y:
                    return gCurve.y;
                // Any value outside the two enum members yields an empty string.
                default: return "";
            }
        }
        );
    }
}
