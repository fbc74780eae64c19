using System;

namespace BridaZo.BondCalculator.Models
{
    /// <summary>
    ///     Текущая цена для облигации
    /// </summary>
    public class BondPrice
    {
        /// <summary>
        ///     Расчетная дата
        /// </summary>
        public DateTime Date { get; set; }

        /// <summary>
        ///     Текущая непогашенная номинальная стоимость облигации
        /// </summary>
        public double CurrentFaceValue { get; set; }

        /// <summary>
        ///     Первоначальная номинальная стоимость облигации
        /// </summary>
        public double FaceValue { get; set; }

        /// <summary>
        ///     Полная цена облигации
        /// </summary>
        public double FullPrice { get; set; }

        /// <summary>
        ///     Накопленный купонный доход
        /// </summary>
        public double AccruedInterest { get; set; }
    }
}
