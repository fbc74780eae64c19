/*
 * Provides an Excel array function returning exchange official trading results for an instrument
 * code, board, column list and date range, with an optional session selector. Unlike the
 * capital-adequacy functions, the request here is built by the provider rather than
 * BaseParamsParser. The data is fetched asynchronously, dates are converted with the dd.MM.yyyy
 * format, and the array is stretched to the caller's range.
 */
using System.ComponentModel;
using Common;
using RennoTra.Models;
using RennoTra.Providers;
using ExcelDna.Integration;
using System;
using System.Linq;

namespace RennoTra.EfirFunctions
{
    internal class MoexOfficialResultFunction : BaseArrayFunction
    {
        private readonly IMoexOfficialResultProvider _moexOfficialResultProvider;

        public MoexOfficialResultFunction(FunctionRequirements requirements, IMoexOfficialResultProvider moexOfficialResultProvider)
            : base(requirements)
        {
            _moexOfficialResultProvider = moexOfficialResultProvider;
        }

        /// <summary>
        /// IsThreadSafe is not set here, unlike in the capital-adequacy functions, so the function
        /// is not registered as thread-safe.
        /// </summary>
        [ExcelFunction(
            Description = "Официальные итоги Мосбиржи",
            Category = "EFIR Functions",
            IsVolatile = false,
            IsMacroType = false)]
        public object MoexOfficialResult(
            [ExcelArgument(Name = "SecId", Description = "Код инструмента на Мосбирже")] 
            object secId,

            [ExcelArgument(Name = "BoardId", Description = "Режим торгов")]
            object boardId,

            [ExcelArgument(Name = "Columns", Description = "Колонки")]
            object fields,

            [ExcelArgument(Name = "DateFrom", Description = "Дата начала периода")]
            object dateFrom,

            [ExcelArgument(Name = "DateTo", Description = "Дата окончания периода")]
            [DefaultValue(null)]
            object dateTo,

            [ExcelArgument(Name = "Session", Description = "(Необязательный) Номер сессии (0 - утренняя, 1 - основная, 2 - вечерняя, 3 - общие итоги). По умолчанию общие итоги")]
            [DefaultValue(TradingSession.Both)]
            [AcceptableModel(typeof(TradingSession))]
            object session
        )
        {
            var prepared = PrepareCall(System.Reflection.MethodBase.GetCurrentMethod(), 
                secId,
                boardId,
                fields,
                dateFrom, 
                dateTo,
                session);
            
            if (prepared.HasError)
                return prepared.Error;

            // The provider both validates the arguments and builds the request. On failure the
            // partly built request is what gets reported.
            if (!_moexOfficialResultProvider.TryCreateRequest(prepared, out var request))
                return ErrorReport(request);

            // If ReturnCallAsync gives back null, the cell receives an empty string instead.
            return ReturnCallAsync(prepared, async () =>
            {
                var data = await _moexOfficialResultProvider.GetDataAsync(request);
                // The null-conditional keeps a null provider result from throwing. Both a null
                // result and a null conversion end as #VALUE!.
                var dataWithDates = data?.ConvertDates("dd.MM.yyyy");
                if (dataWithDates == null)
                    return ExcelError.ExcelErrorValue;

                // Warnings do not stop the call: ErrorReport's return value is discarded here, and
                // the data is still returned.
                if (request.Warnings.HasAny())
                    ErrorReport(request);

                return dataWithDates.ExtendArrayToRange(prepared);
            }) ?? "";
        }
    }
}
