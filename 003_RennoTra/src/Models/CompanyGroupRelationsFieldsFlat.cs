/*
 * Describes one parent-to-child company link as flat columns. Each side carries its own sparkId,
 * INN, OGRN, fininstId and short name, and the row adds the relation type and the ownership share.
 */
using System.ComponentModel;

namespace RennoTra.Models
{
    /// <summary>
    /// Flattened parent/child company relation, one row per link. The SPARK ids are required here,
    /// while the Garrino ids may be null.
    /// </summary>
    public class CompanyGroupRelationsFieldsFlat
    {
        /// <summary>
        /// parent_sparkId and child_sparkId are non-nullable longs, so an unset value reads as 0
        /// rather than null.
        /// </summary>
        [Description("СПАРК ID родительской компании")]
        public long parent_sparkId { get; set; }
        [Description("ИНН родительской компании")]
        public string parent_inn { get; set; }
        [Description("ОГРН родительской компании")]
        public string parent_ogrn { get; set; }
        [Description("Интерфакс ID родительской компании")]
        public long? parent_fininstId { get; set; }
        [Description("Краткое наименование родительской компании")]
        public string parent_short_name { get; set; }

        [Description("СПАРК ID дочерней компании")]
        public long child_sparkId { get; set; }
        [Description("ИНН дочерней компании")]
        public string child_inn { get; set; }
        [Description("ОГРН дочерней компании")]
        public string child_ogrn { get; set; }
        [Description("Интерфакс ID дочерней компании")]
        public long? child_fininstId { get; set; }
        [Description("Краткое наименование дочерней компании")]
        public string child_short_name { get; set; }

        /// <summary>
        /// relation_type is a one-letter code, 'o' for ownership or 'm' for management.
        /// share_part_pct is nullable because the share applies only to ownership links and can be
        /// left empty for management links.
        /// </summary>
        [Description("Тип отношения: 'o' - владение, 'm' - управление")]
        public string relation_type { get; set; }
        [Description("Доля владения (для отношений владения)")]
        public decimal? share_part_pct { get; set; }
    }
}
