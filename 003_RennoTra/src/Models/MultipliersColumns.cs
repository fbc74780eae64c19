/*
 * Column metadata for multipliers that adds a calculation period, a unit, and two nullable flags
 * telling whether a value draws on capitalisation or IFRS data.
 */
namespace RennoTra.Models
{
    using System.ComponentModel;

    public class MultipliersColumns : BaseGroupedColumns
    {
        [Description("Период расчета")]
        public string CalcPeriod { get; set; }

        [Description("Единица измерения")]
        public string Unit { get; set; }

        /// <summary>
        /// Nullable, so null is a third state apart from true and false.
        /// </summary>
        [Description("Рассчитывается на данных капитализации")]
        public bool? IsMCapBased { get; set; }

        [Description("Рассчитывается на данных отчётности МСФО")]
        public bool? IsMsfoBased { get; set; }
    }
}
