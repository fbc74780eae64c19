/*
 * Rating result base that presents the inherited Date, AggLvl and Value under the names DateRA,
 * LevelR and ValueR. DateRA writes through to Date; the other two are read-only views.
 */
using Efir.DataHub.Models.Models.Rating;
using System;
using System.ComponentModel;

namespace RennoTra.Models.Ratings
{
    /// <summary>
    /// Результат НРА ("Эксперт РА-Регионы")
    /// </summary>
    public abstract class RatingAggResult : BaseAggRatings
    {
        [Description("Дата рейтингового действия")]
        public DateTime? DateRA
        {
            get => Date;
            set => Date = value;
        }

        [Description("Числовое значение рейтинга")]
        public int? LevelR => AggLvl;

        [Description("Символьное значение рейтинга")]
        public string ValueR => Value;
    }
}
