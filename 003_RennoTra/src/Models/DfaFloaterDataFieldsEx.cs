/*
 * Extends floater base data with request-tracking fields and the settings of the rate model that
 * applies to a period. Every model field is nullable, so a row without a model leaves them null.
 * The secondary id is the instrument id, which the base class supplies.
 */
using System;
using System.ComponentModel;
using Efir.DataHub.Models;
using Efir.DataHub.Models.Models.Dfa;

namespace RennoTra.Models
{
    public class DfaFloaterDataFieldsEx : FloaterDataBases, IRequestedCode
    {
        public string RequestedCode { get; set; }
        public string RequestedType { get; set; }

        public string RequestedCodeError { get; set; }
        [Description("Начало периода действия модели")]
        public DateTime? BeginPeriod { get; set; }
        [Description("Окончание периода действия модели")]
        public DateTime? EndPeriod { get; set; }
        [Description("Опорная точка - начало или окончание купонного периода, на который определяем ставку")]
        public string StartPoint { get; set; }
        [Description("Тип модели расчета - одна база расчета (single) или несколько баз расчета (max)")]
        public string ModelType { get; set; }
        /// <summary>
        /// Pairs with ShiftPubDatePeriodType: this holds the count of periods and that holds the
        /// unit they are counted in.
        /// </summary>
        [Description("Сдвиг даты публикации относительно опорной точки расчета в периодах")]
        public int? ShiftPubDate { get; set; }
        [Description("Сдвиг даты публикации - тип периодов")]
        public string ShiftPubDatePeriodType { get; set; }
        /// <summary>
        /// Pairs with ShiftFixDatePeriodType in the same way, as a count plus a unit.
        /// </summary>
        [Description("Сдвиг даты фиксации базы относительно опорной точки расчета в периодах")]
        public int? ShiftFixDate { get; set; }
        [Description("Сдвиг даты фиксации - тип периодов")]
        public string ShiftFixDatePeriodType { get; set; }


        public bool IsEmpty { get; set; }
        public long GetSecondaryId()
        {
            // Fintoolid is returned as is, with no null fallback, unlike the sibling models.
            return this.Fintoolid;
        }
    }
}
