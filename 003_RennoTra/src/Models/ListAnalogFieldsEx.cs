/*
 * Extends bond analog rows so that a row for the original instrument and the rows for its analogs
 * share one secondary id, OriginalFintoolId. The class also adds aggregates over the analogs.
 * IsOriginal marks which row belongs to the original instrument.
 */
using Efir.DataHub.Models;
using Efir.DataHub.Models.Models.Bond;
using System.ComponentModel;

namespace RennoTra.Models
{
    public class ListAnalogFieldsEx : ListAnalogFields, IRequestedCode
    {
        public bool IsEmpty { get; set; }
        public string RequestedCode { get; set; }

        public string RequestedType { get; set; }

        public string RequestedCodeError { get; set; }

        [Description("Идентификатор оригинального инструмента, аналоги которого ищутся")]
        public long OriginalFintoolId { get; set; }

        /// <summary>
        /// Returns the original instrument's id for every row, including the analog rows.
        /// </summary>
        public long GetSecondaryId()
        {
            return OriginalFintoolId;
        }

        [Description("Признак того, что запись содержит параметры оригинального инструмента")]
        public bool IsOriginal => OriginalFintoolId == Fintoolid;

        [Description("Признак того, что у оригинального инструмента есть аналоги")]
        public bool HasAnalogs { get; set; }

        /// <summary>
        /// These aggregates are plain settable values. Nothing in this class computes them.
        /// </summary>
        [Description("Средняя доходность аналогов")]
        public decimal? AnalogsYieldWa { get; set; }

        [Description("Средневзвешенный срок, рассчитанный на основании средней доходности аналогов")]
        public decimal? TermWaAnalogsWa { get; set; }

        [Description("GSpread, рассчитанная на основании средней доходности аналогов")]
        public decimal? GSpreadAnalogsWa { get; set; }
    }
}
