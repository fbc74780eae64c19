/*
 * Classification row extended with the type group's short name and the type's short and full
 * Russian names; the full name may be absent.
 */
using Efir.DataHub.Models.Models.Dfa;
using System.ComponentModel;

namespace RennoTra.Models
{
    public class DfaClassificationFullFields : ClassificationFields
    {
        [Description("Название группы")]
        public string TypeGroupShortNameRus { get; set; }
        [Description("Краткое описание типа")]
        public string TypeShortNameRus { get; set; }
        [Description("Полное описание типа (может отсутствовать)")]
        public string TypeFullNameRus { get; set; }
    }
}
