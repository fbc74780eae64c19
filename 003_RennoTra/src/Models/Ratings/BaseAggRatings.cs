/*
 * Common fields for aggregated rating results, with two values derived on read: the agency prefix
 * of RatingCode and the display form of Value.
 */
using Efir.DataHub.Models.Models;
using System;
using System.ComponentModel;

namespace RennoTra.Models.Ratings
{
    public abstract class BaseAggRatings : IFields
    {
        public string Value { get; set; }

        public int? AggLvl { get; set; }

        [Description("Код лучшего рейтинга или null при отсутствии рейтинга")]
        public string RatingCode { get; set; }

        [Description("Шкала агрегации (RU/BIG3) или null при отсутствии рейтинга")]
        public string ScaleAgg { get; set; }

        [Description("Идентификатор лучшего рейтинга или null при отсутствии рейтинга")]
        public long? RatingId { get; set; }

        [Description("Идентификатор агентства, присвоившего лучший рейтинг, или null при отсутствии рейтинга")]
        public long? RatingAgencyId { get; set; }

        [Description("Дата рейтингового действия")]
        public DateTime? Date { get; set; }

        /// <summary>
        /// Takes the text before the first '-' and removes every '&amp;'. For example, 'A&amp;B-AA'
        /// gives 'AB', a code with no '-' keeps all its text, and null gives null.
        /// </summary>
        [Description("Код кредитного рейтингового агентства")]
        public String CRAcode => RatingCode?.Split('-')[0].Replace("&", "");

        /// <summary>
        /// Only the exact value 'Снят' becomes 'NR'; any other value, null included, passes through
        /// unchanged.
        /// </summary>
        [Description("Значение рейтинга по шкале агрегации")]
        public string AggNm => Value == "Снят" ? "NR" : Value;
    }
}
