/*
 * Exposes an Excel worksheet function that calculates a G-spread for one instrument. PrepareCall
 * checks the raw cell arguments and applies their defaults. The injected provider turns the
 * checked call into a GSpreadRequest. The provider's asynchronous calculation then runs inside
 * ReturnCall, and its value or an error message becomes the cell result.
 */
#nullable enable

namespace RennoTra.BridaZoFunctions
{
    using global::Common;
    using RennoTra.EfirFunctions;
    using RennoTra.Models;
    using RennoTra.Providers;
    using ExcelDna.Integration;
    using System;
    using System.ComponentModel;
    using System.Reflection;
    using System.Threading.Tasks;

    #region Функции расчета G-spread
    class GSpreadFunction : BaseFunction
    {
        /// <summary>
        /// Both builds the request and performs the calculation, so every step after argument
        /// checking goes through this provider.
        /// </summary>
        private readonly IGSpreadProvider _gSpreadProvider;
                
        public GSpreadFunction(FunctionRequirements requirements, IGSpreadProvider gSpreadProvider) : base(requirements)
        {
            _gSpreadProvider = gSpreadProvider;
        }

        /// <summary>
        /// CurveDate defaults to null, and yield field and maturity mode default to "AGG" and
        /// BondYieldsMode.Mixed. AcceptableValues lists the nine yield fields the argument allows.
        /// </summary>
        [ExcelFunction(Description = "Расчет точки G-curve Мосбиржи", Category = "BRIDAZO Functions", IsVolatile = false)]
        public object GSpread(
                [ExcelArgument(Name = "Id", Description = "Любой из идентификаторов инструмента")] object id,
                [ExcelArgument(Name = "CalcDate", Description = "Дата расчета")] object calcDate,
                [ExcelArgument(Name = "CurveDate", Description = "Дата кривой (не обязательна, по умолчанию равна дате расчета)")]
                [DefaultValue(null!)] object curveDate,
                [ExcelArgument(Name = "Yield field", Description = "Параметр доходности (не обязательный, по умолчанию равен AGG)")]
                [AcceptableValues("AGG", "ASK", "BID", "HIGH", "LAST", "LOW", "MID", "OPEN", "WA")]        
                [DefaultValue("AGG")] object yieldField,
                [ExcelArgument(Name = "Maturity mode", Description = "Тип возвращаемых данных (к погашению – 1, к оферте – 2, сводные (по умолчанию) – 3)")]
                [DefaultValue(BondYieldsMode.Mixed)] object maturityMode
            )
        {
            // The arguments are passed in the same order as the method's parameters, together with
            // this method's own metadata.
            var prepared = PrepareCall(MethodBase.GetCurrentMethod()!,
            [
                id, calcDate, curveDate, yieldField, maturityMode
            ]);
            // A failed check returns its error object directly as the cell value.
            if (prepared.HasError)
                return prepared.Error!;

            // The request object is still handed to ErrorReport on failure, so the report is built
            // from whatever the provider filled in.
            if(!_gSpreadProvider.TryCreateRequest(prepared, out GSpreadRequest request))
            {
                return ErrorReport(request);
            }

            return ReturnCall(prepared, request, () =>            
            {
                // Runs the provider's async call on the thread pool and waits for it, so the
                // lambda returns a plain value.
                var res = Task.Run(async () => await _gSpreadProvider.GetGSpread(request)).Result;

                // A non-empty Error on the result becomes a generic error carrying that text;
                // otherwise the result's Value is returned.
                if (!res.Error.IsNone())
                    return GenericError(prepared, $"Ошибка вычисления G-спреда: {res.Error}");


                return res.Value!;
            });
            
        }       
    }
    #endregion
}
