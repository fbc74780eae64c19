namespace BridaZo.BondCalculator.Models
{
    /// <summary>
    ///     Инструмент для расчета
    /// </summary>
    public class FintoolDto
    {
        /// <summary>
        ///     Идентификатор инструмента
        /// </summary>
        public long FintoolId { get; set; }

        /// <summary>
        ///     Базис расчета
        /// </summary>
        public string Basis { get; set; }

        /// <summary>
        ///     Продолжительность купонного периода в днях
        /// </summary>
        public int? CouponPeriod { get; set; }

        /// <summary>
        ///     Количество купонов в году
        /// </summary>
        public int? CouponPerYear { get; set; }

        /// <summary>
        ///     Учет НКД при расчете
        /// </summary>
        public int? AccruedIntCalcType { get; set; }

        /// <summary>
        ///     Срочная группа
        /// </summary>
        public string MaturityGroup { get; set; }

        /// <summary>
        ///     Тип купона
        /// </summary>
        public string CouponType { get; set; }
        
        /// <summary>
        ///     Признак наличия оферты
        /// </summary>
        public int? HaveOffer { get; set; }
        
        /// <summary>
        ///     Признак наличия погашения
        /// </summary>
        public bool HaveRepayment { get; set; }
    }
}
