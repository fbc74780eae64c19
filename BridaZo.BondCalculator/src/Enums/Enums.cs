namespace BridaZo.BondCalculator.Enums
{
    /// <summary>
    ///     Виды купонов
    /// </summary>
    public enum CouponMethod
    {
        /// <summary>
        ///     Ставка
        /// </summary>
        Rate = 1,

        /// <summary>
        ///     Ставка с точкой изменения
        /// </summary>
        CouponValue = 2,

        /// <summary>
        ///     Фиксированная ставка
        /// </summary>
        FixRate = 3,

        /// <summary>
        ///     Фиксированный купон
        /// </summary>
        FixCoupon = 4,

        /// <summary>
        ///     Прогноз ставки
        /// </summary>
        ForecastRate = 5,

        /// <summary>
        ///     Прогноз купона
        /// </summary>
        ForecastCoupon = 6,

        /// <summary>
        ///     Купоны по графику выплат
        /// </summary>
        Original = 0,

        /// <summary>
        ///     Фиксированное значение
        /// </summary>
        Fix = 7,

        /// <summary>
        ///     Прогноз
        /// </summary>
        Forecast = 8
    }

    /// <summary>
    ///     Типы коррекции выплат
    /// </summary>
    public enum TypeUse
    {
        /// <summary>
        ///     Не применяем корректировку
        /// </summary>
        DoNotUse = 0,

        /// <summary>
        ///     Корректируем купонные выплаты одним множителем
        /// </summary>
        One = 1,

        /// <summary>
        ///     Корректируем купонные выплаты отрицательным множителем
        /// </summary>
        MinusOne = -1,

        /// <summary>
        ///     Продлевать последнюю ставку
        /// </summary>
        ProlongLastRate = -2,

        /// <summary>
        ///     Продлевать последний купон
        /// </summary>
        ProlongLastCouponPayment = -3
    }
}
