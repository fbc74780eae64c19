namespace BridaZo.BondCalculator.Enums
{
    /// <summary>
    ///     Тип события графика выплат (по коду из Consts.EventType)
    /// </summary>
    public enum EventType
    {
        Coupon,
        Maturity,
        Call,
        Sell
    }
}
