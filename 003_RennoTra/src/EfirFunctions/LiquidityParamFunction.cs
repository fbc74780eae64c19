/*
 * Implements the LiquidityParam worksheet function. Arguments are parsed and validated
 * synchronously, and the instrument is resolved through the fintool cache. The remaining work runs
 * asynchronously: it checks that a liquidity adjustment applies on the requested date, then loads
 * the liquidity rating for the previous or current working day. A requested field is either read
 * straight from that rating or computed by LiquidityCalculator. Errors found during the async part
 * are recorded on the request object and inspected after GetRatingAsync returns.
 */
using Common;
using RennoTra.Caches;
using RennoTra.Models;
using RennoTra.Models.SheetFunctions;
using RennoTra.Providers;
using Efir.DataHub.Models.Models.Risk;
using ExcelDna.Integration;
using DataHubAdapter;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;

namespace RennoTra.EfirFunctions
{
    internal class LiquidityParamFunction : BaseFunction
    {
        private readonly ILiqRatingParamsProvider _liqRatingParamsProvider;
        private readonly IArchiveApi _archiveApi;
        private readonly IInfoApi _infoApi;
        private readonly IBondApi _bondApi;
        private readonly IFinToolCache _finToolCache;
        private readonly IRiskGroupParamsProvider _riskGroupParamsProvider;
        private readonly IWorkingDaysProvider _workingDaysProvider;


        public LiquidityParamFunction(FunctionRequirements requirements, ILiqRatingParamsProvider liqRatingParamsProvider,
            IArchiveApi archiveApi, IInfoApi infoApi, IBondApi bondApi, IFinToolCache finToolCache,
            IRiskGroupParamsProvider riskGroupParamsProvider, IWorkingDaysProvider workingDaysProvider) : base(requirements)
        {
            _liqRatingParamsProvider = liqRatingParamsProvider;
            _archiveApi = archiveApi;
            _infoApi = infoApi;
            _bondApi = bondApi;
            _finToolCache = finToolCache;
            _riskGroupParamsProvider = riskGroupParamsProvider;
            _workingDaysProvider = workingDaysProvider;
        }

        /// <summary>
        /// Built once per type from the properties declared directly on LiqRatingParamsFields, so
        /// inherited ones are excluded. A Param in this set is calculated; any other Param is read
        /// from the rating row.
        /// </summary>
        private static readonly IEnumerable<string> _calculatableProps = typeof(LiqRatingParamsFields).GetTypeInfo().DeclaredProperties.Select(p => p.Name);

        /// <summary>
        /// Exposed to Excel as thread-safe, so concurrent calls can share this instance and its
        /// static property set.
        /// </summary>
        [ExcelFunction(
            Description = "Корректировка на ликвидность",
            Category = "EFIR Functions",
            IsVolatile = false,
            IsThreadSafe = true)]
#pragma warning disable IDE1006 // Стили именования
        public object LiquidityParam(
#pragma warning restore IDE1006 // Стили именования
          [RennoTraArgument(Name = "Id", Description = "Идентификатор инструмента: ISIN, RegCode, NRD, Fintool ID")] string id,
          [RennoTraArgument(Name = "Date", Type = typeof(DateTime?), Description = "(необязательный) данные на эту дату. Строка или ячейка в формате: DD.MM.YYYY"), DefaultValue(null)] object date,
          [RennoTraArgument(Name = "Param", Type = typeof(string), Description = "Поле для вывода данных"), AcceptableModel(typeof(LiqRatingParamsFields))] object param,
          [RennoTraArgument(Name = "PositionRub", Type = typeof(decimal?), Description = "(необязательный) Стоимость позиции в рублях, по умолчанию равен 0"), DefaultValue(null)] object positionRub,
          [RennoTraArgument(Name = "PositionCnt", Type = typeof(decimal?), Description = "(необязательный) Размер позиции в штуках, по умолчанию равен 0"), DefaultValue(null)] object positionCnt,
          [RennoTraArgument(Name = "Nu", Type = typeof(double), Description = "(необязательный) Величина потерь в %, по умолчанию равен 1"), DefaultValue(1.0)] object nu,
          [RennoTraArgument(Name = "LiqTerm", Description = "(необязательный) Срок ликвидации в днях, по умолчанию равен 10"), DefaultValue(10)] object liqTerm,
          [RennoTraArgument(Name = "RecalculateDuration", Description = "(необязательный) флаг, определяющий, какую дюрацию использовать в расчёте: " +
                                                                        "0 - значение модифицированной дюрации на ближайшую инструмента по цене последней сделки на дату; " +
                                                                        "1 - модифицированную дюрацию, вычисленную с учётом значений PositionRub и PositionCnt"), DefaultValue(false)] object recalculateDuration)
        {
            // When argument preparation already failed, its error value is returned to the cell
            // unchanged.
            var callInfo = PrepareCall(MethodBase.GetCurrentMethod(), id, date, param, positionRub, positionCnt, nu, liqTerm, recalculateDuration);
            //если функция вернула ошибку — выходим
            if (callInfo.HasError)
                return callInfo.Error;
            // Fills the typed request from callInfo. If that fails, the error report is built from
            // the partly filled request.
            if (!BaseParamsParser.TryCreateRequest(callInfo, out LiquidityParamsRequest request))
                return ErrorReport(request);

            // A null position compares false here, so omitted optional values pass the check.
            if (request.PositionCnt < 0)
                return GenericError(callInfo, "Значение PositionCnt не должно быть отрицательным");

            if (request.PositionRub < 0)
                return GenericError(callInfo, "Значение PositionRub не должно быть отрицательным");

            if (request.LiqTerm < 0)
                return GenericError(callInfo, "Значение LiqTerm не должно быть отрицательным");

            // An id missing from the cache returns a warning before any remote call is made.
            if (!_finToolCache.TryFindItem(id, out var fintool))
                return NotFoundInstrumentIdErrorAsWarning(callInfo, new[] {id}, "Id");


            // The lambda's return value is the cell result: a field value, an empty string or
            // #VALUE!.
            return ReturnCallAsync(callInfo, async () =>
            {
                                // Получаем рейтинги ликвидности
                var liqListScoring = await GetRatingAsync(request, fintool);

                // Null means either a recorded error, which becomes #VALUE!, or an Unknown
                // correctability with no error set, which becomes a blank cell.
                if (liqListScoring is null)
                    return request.CallInfo.HasError ? (object)ExcelError.ExcelErrorValue : "";

                // When the rating has no row for this instrument, a blank row carrying only the id
                // is used. Rating fields then read back as null, and the calculator sees no date
                // or duration.
                var liqScoring = liqListScoring.FirstOrDefault(r => r.fintoolid == fintool.fintoolid)
                                 ?? new LiqRatingParamsFields() {id = fintool.fintoolid.ToString()};
                
                // если значение доступно в рейтинге, то возвращаем его
                if (!_calculatableProps.ContainsInvariant(request.Param))
                    return liqScoring.GetPropertyValue(request.Param) ?? "";

                // в противном случае вычисляем, а затем возвращаем
                var liquidityResult = new LiquidityCalculator(request, _archiveApi, _bondApi, _infoApi).Calculate(liqScoring, 0);  

                // A null property value is shown as an empty string rather than an error.
                return liquidityResult.GetPropertyValue(request.Param) ?? "";
            });
        }

        private async Task<IEnumerable<LiquidityRatingFields>> GetRatingAsync(LiquidityParamsRequest request, SelectFintoolCacheFieldsEx fintool)
        {
            var date = request.Date ?? DateTime.Today.ToUnspecified();

            // The rating is requested for the previous or current working day. The correctability
            // check below uses the requested date itself.
            var prevOrCurrentDate = await _workingDaysProvider.GetPreviousOrCurrentAsync(date);

            // Correctability is checked before the rating request, so non-bonds and bonds with a
            // wrong listing level cost no rating call. The listing-level lookup is passed in as a
            // callback.
            if (!checkCorrectable((await fintool.IsCorrectableAsync(date, GetBondListingLevelOnDate))))
                return null;

            var liqScoring = await _liqRatingParamsProvider.GetLiqRatingParamsAsync(
                new[] { new TypedId(fintool.fintoolid) },
                prevOrCurrentDate
                );

            // Records the failure on the request; the caller turns the null into #VALUE!.
            if (liqScoring is null)
                request.SetGenericError("Ошибка при получении рейтинга ликвидности");

            return liqScoring;

            // Wrong listing level and non-bond cases record an error and return whatever
            // SetGenericError returns. Unknown returns false without recording anything. Every
            // other value lets the rating request proceed.
            bool checkCorrectable(SelectFintoolCacheFieldsExt.CorrectableResult correctable)
            {
                var errorMessage = $"Корректировка на ликвидность к инструменту {request.Id} неприменима";


                switch (correctable)
                {
                    case SelectFintoolCacheFieldsExt.CorrectableResult.IncorrectListingLevel:
                        return request.SetGenericError($"{errorMessage}: некорректный уровень листинга");
                    case SelectFintoolCacheFieldsExt.CorrectableResult.NotBond:
                        return request.SetGenericError($"{errorMessage}: не является облигацией");
                    case SelectFintoolCacheFieldsExt.CorrectableResult.Unknown:
                        return false;
                }
                return true;
            }
        }
        private async Task<int?> GetBondListingLevelOnDate(SelectFintoolCacheFieldsEx fintool, DateTime actualDate)
        {
            // Asks the risk-group provider for the single ListingLevel parameter by ISIN on the
            // given date; Item1 holds the returned values.
            var requestValues =
                (await _riskGroupParamsProvider.GetRiskParamsAsync(new[] { new TypedId(fintool.isincode) }, actualDate, new[] { "ListingLevel" }, true,
                    null, false)).Item1;

            // The first value, if any, is parsed as an int, with 0 passed as the default.
            return BaseParamsParser.Parse<int>(requestValues?.FirstOrDefault()?.Value, 0);
        }

        /// <summary>
        /// Single-instrument request: positions are scalars, and both accessors ignore their index
        /// argument, so a calculator index has no effect here.
        /// </summary>
        private class LiquidityParamsRequest : ExcelInvokeParams, ILiquidityParams
        {
            public string Id { get; set; }
            public string Param { get; set; }
            public decimal? PositionCnt { get; set; }
            public decimal? PositionRub { get; set; }
            public DateTime? Date { get; set; }
            public int LiqTerm { get; set; }
            public double Nu { get; set; }
            public bool RecalculateDuration { get; set; }

            public decimal? GetPositionCnt(int index = 0) => PositionCnt;
            public decimal? GetPositionRub(int index = 0) => PositionRub;
        }
    }
}
