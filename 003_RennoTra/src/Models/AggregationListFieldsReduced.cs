/*
 * Flat record linking a rating list to a rating, its scale and its code name, plus an aggregation
 * type, with snake_case property names and Russian Description captions.
 */
using System.ComponentModel;

namespace RennoTra.Models
{
    public class AggregationListFieldsReduced
    {
        [Description("Идентификатор списка")]
        public long id_list { get; set; }

        [Description("Наименование списка рейтингов")]
        public string list_name { get; set; }

        [Description("Идентификатор рейтинга")]
        public long id_rating { get; set; }

        [Description("Идентификатор рейтинговой шкалы")]
        public long id_scale { get; set; }

        [Description("Кодовое наименование рейтинга")]
        public string code_name { get; set; }

        /// <summary>
        /// The caption names RU and BIG3, but the property is plain text and accepts any value.
        /// </summary>
        [Description("Тип агрегации (RU/BIG3)")]
        public string aggregation_type { get; set; }
    }
}
