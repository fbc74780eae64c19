/*
 * Lets COM clients build IBondPrice values of six kinds from a number and a date: full and net
 * price, each in currency or percent of face value, plus yield to maturity or to offer in percent.
 * The method chosen decides the object's type. BondCalculator.YieldToMaturity reads that object's
 * ValueType() to tell the calculation how to interpret the number.
 */
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace RennoTra.BondCalculator
{
    [Description("Фабрика цен облигаций")]
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    [Guid("9860a3b9-1a74-11ea-88a1-186024a4f1ba")]
    public class BondPriceFactory : IBondPriceFactory
    {
        [Description("Полная цена в валюте номинала")]
        public IBondPrice Full(
            [Description("Значение цены")] double price,
            [Description("Дата цены")] object date)
        {
            return new FullPrice(price, date);
        }

        [Description("Полная цена в процентах от номинала")]
        public IBondPrice FullPct(
            [Description("Значение цены")] double price,
            [Description("Дата цены")] object date)
        {
            return new FullPricePct(price, date);
        }

        [Description("Чистая цена в валюте номинала")]
        public IBondPrice Net(
            [Description("Значение цены")] double price,
            [Description("Дата цены")] object date)
        {
            return new NetPrice(price, date);
        }

        [Description("Чистая цена в процентах от номинала")]
        public IBondPrice NetPct(
            [Description("Значение цены")] double price,
            [Description("Дата цены")] object date)
        {
            return new NetPricePct(price, date);
        }

        [Description("Доходность к погашению в процентах от номинала")]
        public IBondPrice YieldToMaturityPct(
            [Description("Значение цены")] double price,
            [Description("Дата цены")] object date)
        {
            return new YieldToMaturityPct(price, date);
        }

        [Description("Доходность к оферте в процентах от номинала")]
        public IBondPrice YieldToOfferPct(
            [Description("Значение цены")] double price,
            [Description("Дата цены")] object date)
        {
            return new YieldToOfferPricePct(price, date);
        }
    }
}
