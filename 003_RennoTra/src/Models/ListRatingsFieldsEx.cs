/*
 * Extends a rating list record with read-only display columns derived from its numeric flags and
 * nullable names, each tagged with a Russian description. Flag columns compare against 1, and text
 * columns fall back to fixed placeholder strings when the source name is null.
 */
using System;
using Efir.DataHub.Models.Models.Rating;
using RennoTra.Models.Ratings;
using System.ComponentModel;

namespace RennoTra.Models
{
    /// <summary>
    /// Rating list record with derived text and flag columns.
    /// </summary>
    public class ListRatingsFieldsEx : ListRatingsFields, IScaleName
    {
        /// <summary>
        /// Explicit implementation passes IScaleName's scale_id straight through to the base field,
        /// so writes through the interface change the record itself.
        /// </summary>
        int IScaleName.scale_id { get => base.scale_id; set => base.scale_id = value; }

        /// <summary>
        /// Instrument wins over company: with both flags 1 the result is "Инструмент", and when
        /// neither is 1 it defaults to "Страна".
        /// </summary>
        [Description("Область применения рейтинга: страна, организация, инструмент")]
        public string RObjectType => for_instrument == 1 ? "Инструмент" : for_company == 1 ? "Компания" : "Страна";

        [Description("Срочность рейтинга: долгосрочный, кракосрочный, не определён")]
        public string RTerm => term_type_name ?? "Не определён";

        [Description("Тип валюты: в национальной, иностранной валюте или не определена")]
        public string RScaleCur => currency_type_name ?? "Не определена";

        /// <summary>
        /// Only a value of 1 gives true; any other value reads as false.
        /// </summary>
        [Description("Флаг кредитного рейтинга")]
        public bool IsCreditR => is_credit == 1;

        [Description("Флаг архивного рейтинга")]
        public bool IsArchiveR => is_archive == 1;

        /// <summary>
        /// The 511-P, 421-P and 180-I flags are hidden whenever accreditation is unknown.
        /// </summary>
        [Description("Рейтинг применим в нормативном акте 511-П")]
        public string Doc511P => is_accred_br == null ? null : doc_511p;

        [Description("Рейтинг применим в нормативном акте 421-П")]
        public string Doc421P => is_accred_br == null ? null : doc_421p;

        [Description("Рейтинг применим в нормативном акте 180-И")]
        public string Doc180I => is_accred_br == null ? null : doc_180i;

        /// <summary>
        /// Null accreditation gives null, 1 gives true, and any other value gives false.
        /// </summary>
        [Description("Флаг наличия аккредитации Банком России у рейтингового агенства")]
        public bool? IsAccredBR => is_accred_br == null ? (bool?)null : is_accred_br == 1;

        /// <summary>
        /// Unlike the derived columns, this has no base source and stays null until assigned.
        /// </summary>
        [Description("Название рейтинговой шкалы")]
        public string ScaleShortName_Rus { get; set; }

        /// <summary>
        /// Not computed from aggregation_type; it holds only what is assigned.
        /// </summary>
        [Description("Тип агрегации (устарело)"), Obsolete("Использовать поле aggregation_type")]
        public string AggType { get; set; }
    }
}
