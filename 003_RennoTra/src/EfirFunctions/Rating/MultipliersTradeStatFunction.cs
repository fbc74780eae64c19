/*
 * Provides an Excel function that returns the trading statistics used in multiplier calculations
 * for several companies over an optional period. Arguments are parsed strictly into a
 * MultipliersRequest and the date order is checked. Inside ReturnCall, the provider's async call
 * is run to completion synchronously. A null result becomes an error; otherwise the requested
 * fields are picked and the array is fitted to the caller.
 */
using Common;
using Common.RowExtensions;
using RennoTra.Models;
using RennoTra.Providers;
using RennoTra.SystemEx;
using RennoTra.UI;
using ExcelDna.Integration;
using System;
using System.ComponentModel;
using System.Reflection;
using System.Threading.Tasks;

namespace RennoTra.EfirFunctions.Rating
{
    internal class MultipliersTradeStatFunction : BaseArrayFunction
    {
        private readonly IEmitentComProvider _emitentComProvider;

        public MultipliersTradeStatFunction(FunctionRequirements requirements, IEmitentComProvider emitentComProvider) : base(requirements)
        {
            _emitentComProvider = emitentComProvider;
        }

        [ExcelFunction(Description = "Возвращает торговую статистику, участвующую в расчете мультипликаторов за период", Category = "EFIR Functions", IsVolatile = false)]
        public object MultipliersTradeStat(
            [ExcelArgument(Name = "Company Code", Description = "Идентификаторы компаний (список через запятую, массив, ссылка на диапазон)")] object companyCodes,
            [ExcelArgument(Name = "Start Date", Description = "Дата начала периода (необязательный)")][DefaultValue(null)] object startDate,
            [ExcelArgument(Name = "End Date", Description = "Дата окончания периода (необязательный)")][DefaultValue(null)] object endDate,
            [ExcelArgument(Name = "Fields", Description = "Выводимые поля")][AcceptableModel(typeof(MultipliersTradeStatisticsFieldsEx))] object fields)
        {
            var prepared = PrepareCall(MethodBase.GetCurrentMethod(), companyCodes, startDate, endDate, fields);
            if (prepared.HasError)
                return prepared.Error;

            // Unlike the table functions, no ignoreErrors flag is passed, so any parse failure
            // goes straight to the error report.
            if (!BaseParamsParser.TryCreateRequest<MultipliersRequest>(prepared, out var request))
            {
                return ErrorReport(request);
            }

            // The order is checked only when both dates are given; equal dates pass.
            if (request.StartDate != null && request.EndDate != null && request.StartDate > request.EndDate)
            {
                return GenericError(prepared, "Дата окончания должна быть больше даты начала");
            }

            return ReturnCall(prepared, () =>
            {
                // Task.Run starts the async call on the thread pool and .Result blocks the thread
                // running this callback until it finishes. A failure surfaces as an
                // AggregateException.
                var query = Task.Run(() => _emitentComProvider.GetMultipliersTradeStatisticsAsync(
                    request.CompanyCodes, request.StartDate, request.EndDate)).Result;

                if (query == null)
                {
                   return GenericError(prepared, "Ошибка при загрузке торговой статистики");
                }

                // Only the requested fields are taken from each row, and the array is then shaped
                // by ExtendArrayToRange against the prepared call.
                return query.GetValuesArray(request.Fields).ExtendArrayToRange(prepared);
            });
        }

        /// <summary>
        /// Typed form of the arguments. Both dates are nullable because either end of the period
        /// may be omitted.
        /// </summary>
        class MultipliersRequest : ExcelInvokeParams
        {
            public TypedId[] CompanyCodes { get; set; }
            public DateTime? StartDate { get; set; }
            public DateTime? EndDate { get; set; }
            public string[] Fields { get; set; }
        } 
    }
}
