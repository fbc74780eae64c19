/*
 * Tree column for a rating action field: GroupRus is an alias over the inherited GroupName,
 * GroupEng has its own storage, and GroupCode is marked ProviderIgnore.
 */
namespace RennoTra.Models
{
    using System.ComponentModel;

    [Description("Описание поля в рейтинговом действии")]
    public class RatingActionField : BaseTreeColumns
    {
        [ProviderIgnore] public string GroupCode { get; set; }

        [Description("Группа полей (русское название)")]
        public string GroupRus
        {
            get => GroupName;
            set => GroupName = value;
        }

        [Description("Группа полей (английское название)")]
        public string GroupEng { get; set; }
    }
}
