/*
 * Tree column for a price center history field, linked to its group through IdGroup and carrying a
 * separate NRD short name.
 */
namespace RennoTra.Models
{
    using System.ComponentModel;

    public class PriceCenterHistoryField : BaseTreeColumns
    {
        [Description("Идентификатор поля")]
        public int Id { get; set; }

        [Description("Идентификатор группы")]
        public int IdGroup { get; set; }

        [Description("Наименование поля в НРД")]
        public string ShortNameNRD { get; set; }

    }
}
