namespace BridaZo.BondCalculator.Models
{
    /// <summary>
    /// Plain container of results. Yields are fractions, so 0.1 means 10%; the G-spread is later
    /// converted to basis points from that scale.
    /// </summary>
    public class CalculationDto
    {
        /// <summary>
        ///     Выход за погашение
        /// </summary>
        public double Yield { get; set; }

        /// <summary>
        ///     Номинальная доходность
        /// </summary>
        public double NominalYield { get; set; }

        /// <summary>
        ///     Текущая доходность
        /// </summary>
        public double CurrentYield { get; set; }

        /// <summary>
        ///     Simple yield
        /// </summary>
        public double SimpleYield { get; set; }

        /// <summary>
        ///     Дюрация
        /// </summary>
        public double Duration { get; set; }

        /// <summary>
        ///     Дюрация по G-кривой
        /// </summary>
        public double EffectiveDuration { get; set; }

        /// <summary>
        ///     Выпуклость
        /// </summary>
        public double Convexity { get; set; }

        /// <summary>
        ///     Выпуклость по G-кривой
        /// </summary>
        public double EffectiveConvexity { get; set; }

        /// <summary>
        ///     Квадратичная изменчивость потока платежей
        /// </summary>
        public double CashFlowVariance { get; set; }

        /// <summary>
        ///     G-спрэд, полученный на пересечении горизонтли расчетной точки до погашения с кривой gCurve
        /// </summary>
        public double Gspread { get; set; }

        /// <summary>
        ///     Z-спрэд
        /// </summary>
        public double Zspread { get; set; }
    }
}
