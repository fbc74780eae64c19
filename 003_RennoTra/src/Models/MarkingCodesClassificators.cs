/*
 * Adds the group's short and full Russian names to marking code classifiers.
 */
using Efir.DataHub.Models.Models.Marking;
using System.ComponentModel;

namespace RennoTra.Models
{
    public class MarkingCodesClassificators : CodesClassificators
    {
        [Description("Краткое наименование группы (рус.)")]
        public string group_shortname_rus { get; set; }

        [Description("Полное наименование группы (рус.)")]
        public string group_fullname_rus { get; set; }
    }
}
