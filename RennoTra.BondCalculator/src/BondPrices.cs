/*
 * Six bond price kinds share one shape. Each passes its price and date unchanged to BaseBondPrice
 * and carries a Russian caption in its Description attribute. Each overrides ValueType to cast one
 * CalculateBondValueType member to int, so the class a caller picks sets the request's value type.
 */
using System.ComponentModel;
using Efir.DataHub.Models.Requests.V2.Bond;

namespace RennoTra.BondCalculator
{
    // ValueType() gives the price type code of the calculation request:
    // 0 - net price, 1 - gross price, 2 - YTM, 3 - YTO (in percent), 10 - net price, 11 - gross price
    // in the face-value currency.

    [Description("Полная цена в валюте номинала")]
    public class FullPrice : BaseBondPrice
    {
        /// <summary>
        /// The date is typed as object and goes to the base constructor as it is; none of the six
        /// classes checks or converts it.
        /// </summary>
        public FullPrice(double price, object date) : base(price, date)
        {
        }

        public override int ValueType() => (int)CalculateBondValueType.FullPrice;
    }

    /// <summary>
    /// The Pct classes differ from their currency counterparts only in Description and in the enum
    /// member ValueType returns; the price is not scaled here.
    /// </summary>
    [Description("Полная цена в процентах от номинала")]
    public class FullPricePct : BaseBondPrice
    {
        public FullPricePct(double price, object date) : base(price, date)
        {
        }

        public override int ValueType() => (int)CalculateBondValueType.FullPricePercent;
    }

    [Description("Чистая цена в валюте номинала")]
    public class NetPrice : BaseBondPrice
    {
        public NetPrice(double price, object date) : base(price, date)
        {
        }

        public override int ValueType() => (int)CalculateBondValueType.NetPrice;
    }

    [Description("Чистая цена в процентах от номинала")]
    public class NetPricePct : BaseBondPrice
    {
        public NetPricePct(double price, object date) : base(price, date)
        {
        }

        public override int ValueType() => (int)CalculateBondValueType.NetPricePercent;
    }

    /// <summary>
    /// For both yield kinds the price argument holds a yield in percent, as the Description says,
    /// not a price.
    /// </summary>
    [Description("Доходность к погашению в процентах")]
    public class YieldToMaturityPct : BaseBondPrice
    {
        public YieldToMaturityPct(double price, object date) : base(price, date)
        {
        }

        public override int ValueType() => (int)CalculateBondValueType.YieldToMaturity;
    }

    [Description("Доходность к оферте в процентах")]
    public class YieldToOfferPricePct : BaseBondPrice
    {
        public YieldToOfferPricePct(double price, object date) : base(price, date)
        {
        }

        public override int ValueType() => (int)CalculateBondValueType.YieldToOffer;
    }
}
