/*
 * Money flow request with two string keys built from CouponForecasts. Each key joins one value per
 * forecast with "+" and is empty when the list is null; assigning a key has no effect.
 */
using Efir.DataHub.Models.Requests.V2.Info;
using System.Linq;
using Newtonsoft.Json;

namespace DataHubAdapter
{
    public class MoneyFlowRequestCacheable : MoneyFlowRequest
    {
        public string CouponForecastKey
        {
            get => CouponForecasts == null
                ? ""
                : string.Join("+", CouponForecasts.Select(cf => cf.CouponForecast));
            set { }
        }

        public string CouponBindingKey
        {
            // Takes CouponDate when it is set and CouponId otherwise; a forecast with neither adds
            // an empty segment, as in "a++b".
            get => CouponForecasts == null
                ? ""
                : string.Join("+", CouponForecasts.Select(cf => (cf.CouponDate?.ToString() ?? cf.CouponId?.ToString())));
            set { }
        }
    }
}
