/*
 * Floating-rate bond model row. It extends the base floater data with requested-code fields and
 * with the rate model's validity period, reference point, model type, and the publication and
 * fixing shifts. GetSecondaryId returns the inherited fintoolId, which ties each row back to an
 * instrument id.
 */
using Efir.DataHub.Models.Models.Bond;
using System;
using System.ComponentModel;

namespace RennoTra.Models
{
    public class BondFloaterData : FloaterDataBases, IRequestedCode
    {
        public bool IsEmpty { get; set; }
        public string RequestedCode { get; set; }
        public string RequestedType { get; set; }
        public string RequestedCodeError { get; set; }
        [Description("Начало периода действия модели")]
        public DateTime? beg_period { get; set; }
        [Description("Окончание периода действия модели")]
        public DateTime? end_period { get; set; }
        [Description("Опорная точка - начало или окончание купонного периода, на который определяем")]
        public string start_point { get; set; }
        [Description("Тип модели расчета - одна база расчета (single) или несколько баз расчета (max)")]
        public string model_type { get; set; }
        /// <summary>
        /// A shift is the pair date_pub_n and date_pub_type, a count of periods plus their unit,
        /// and both are needed to place the publication date relative to start_point; date_fix_n
        /// and date_fix_type work the same way for the fixing date.
        /// </summary>
        [Description("Сдвиг даты публикации относительно опорной точки расчета в периодах")]
        public int? date_pub_n { get; set; }
        [Description("Сдвиг даты публикации - тип периодов")]
        public string date_pub_type { get; set; }
        [Description("Сдвиг даты фиксации базы относительно опорной точки расчета в периодах")]
        public int? date_fix_n { get; set; }
        [Description("Сдвиг даты фиксации - тип периодов")]
        public string date_fix_type { get; set; }
        /// <summary>
        /// Returns fintoolId with no null fallback, which it can do only because the inherited
        /// value converts directly to long.
        /// </summary>
        public long GetSecondaryId()
        {
            return fintoolId;
        }
    }
}
