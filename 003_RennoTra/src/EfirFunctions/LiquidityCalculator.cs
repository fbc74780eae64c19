/*
 * Computes the liquidity adjustment for one rating row. It merges the row with the request's
 * position, loss and term settings into LiqRatingParams, then passes both to the library
 * calculator. Two inputs are fetched here first, each blocking on async API calls: the residual
 * face value in roubles, and the modified duration. The face value is computed first because the
 * duration step needs it as a divisor.
 */
using Common;
using Efir.DataHub.Models.Models.Bond;
using Efir.DataHub.Models.Models.Risk;
using Efir.DataHub.Models.Requests.V2.Archive;
using Efir.DataHub.Models.Requests.V2.Bond;
using Efir.DataHub.Models.Requests.V2.Info;
using DataHubAdapter;
using BridaZo.Common.Liquidity;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace RennoTra.EfirFunctions
{
    internal class LiquidityCalculator
    {
        /// <summary>
        /// Position count and face value below this magnitude count as zero, which rules out
        /// dividing by them when pricing the bond.
        /// </summary>
        private const double Tolerance = 1e-9;

        private readonly ILiquidityParams _request;
        private readonly IArchiveApi _archiveApi;
        private readonly IBondApi _bondApi;
        private readonly IInfoApi _infoApi;

        public LiquidityCalculator(ILiquidityParams request, IArchiveApi archiveApi, IBondApi bondApi, IInfoApi infoApi)
        {
            _request = request;
            _archiveApi = archiveApi;
            _bondApi = bondApi;
            _infoApi = infoApi;
        }

        public LiquidityResult Calculate(LiquidityRatingFields liqRatingData, int index)
        {
            // The date comes from the rating row's dt, then from the request Date, and falls back
            // to today.
            var date = liqRatingData.dt ?? _request.Date ?? DateTime.Today.ToUnspecified();
            // Computed before the initializer because getDuration reads fv.
            var fv = getFaceValueRub();
            var liqRatingParams = new LiqRatingParams
            {
                FintoolId = liqRatingData.fintoolid ?? 0,
                Date = date,
                FaceValueRub = fv,
                Duration = getDuration(),
                LiqTerm = _request.LiqTerm,
                Nu = Convert.ToDecimal(_request.Nu),
                PositionCnt = _request.GetPositionCnt(index),
                PositionRub = _request.GetPositionRub(index),
            };

            // The global:: prefix is required because this class has the same name, so the plain
            // name would resolve to itself.
            return global::BridaZo.Common.Liquidity.LiquidityCalculator.Calculate(liqRatingData, liqRatingParams);

            decimal? getFaceValueRub()
            {
                // Without a currency, no conversion is possible, so no API call is made and the
                // face value stays null.
                if (liqRatingData.currency == null)
                    return null;

                // The id is the ISIN unless IsNone says it is absent, in which case the
                // registration code is used. Both requests start before the wait below, so they
                // run concurrently.
                var requestFace = _infoApi.ResidualFaceValueAsync(new ResidualFaceValueRequest()
                {
                    id = liqRatingData.isincode.IsNone() ? liqRatingData.regcode : liqRatingData.isincode,
                    date = date,
                    isCloseRegister = false,
                    isPercent = false
                });

                var requestRate = _archiveApi.CurrencyRateAsync(new CurrencyRateRequest()
                {
                    date = date,
                    from = liqRatingData.currency,
                    to = "RUB"
                });

                // Blocks until both finish; a faulted task surfaces as an AggregateException.
                Task.WaitAll(requestFace, requestRate);

                var face = requestFace.Result.Value?.FaceValue;
                var rate = requestRate.Result.Value?.Rate;

                // For example, a residual face of 1000 in a foreign currency at a rate of 90 gives
                // 90000 roubles. If either value is missing, the result is null.
                return face.HasValue && rate.HasValue
                    ? face.Value * rate.Value
                    : (decimal?)null;
            }

            decimal? getDuration()
            {
                //если в рейтинге данных о ликвидности есть данные о дюрации и при этом не необходимо пересчитывать дюрацию, то возвращаем из рейтинга 
                if (!_request.RecalculateDuration && liqRatingData.duration.HasValue)
                    return liqRatingData.duration;
                //если нет позиции или расчет дюрации невозможен из-за дат, отдаем null

                if (!liqRatingData.dt.HasValue
                    || Math.Abs(Convert.ToDouble(_request.GetPositionCnt(index) ?? 0)) < Tolerance
                    || Math.Abs(Convert.ToDouble(fv ?? 0)) < Tolerance
                   )
                    return null;


                // Task.Run plus .Result blocks the calling thread until the bond calculation
                // returns.
                var request = Task.Run(async () =>
                {
                    const int VALUE = 100;

                    var bondRequest = _bondApi.CalculateBondExAsync<CalculateBondExFields>(new CalculateBondExRequestExt()
                    {
                        id = liqRatingData.isincode.IsNone() ? liqRatingData.regcode : liqRatingData.isincode,
                        date = date,
                        value = Convert.ToDecimal(_request.GetPositionRub(index) * VALUE / _request.GetPositionCnt(index) / fv),
                        valueType = CalculateBondValueType.Percent,
                        periods = CalculateBondPeriods.Continuously,
                        fields = new[] { "durmd" }
                    });

                    return await bondRequest;
                }).Result.Value;

                // A null or empty answer gives a null duration. Only the first row's durmd is
                // used.
                if (request == null)
                    return null;

                var data = request.FirstOrDefault();
                if (data == null)
                    return null;

                return data.durmd;
            }
        }
    }
}
