/*
 * Rating scale value with a Russian scale name that implements IScaleName.scale_id explicitly, so
 * interface reads and writes go to the inherited scale_id.
 */
using Efir.DataHub.Models.Models.Rating;
using System.ComponentModel;

namespace RennoTra.Models.Ratings
{
    /// <inheritdoc/>
    public class ScaleValueFieldsEx : ScaleValueFields, IScaleName
    {
        [Description("Название шкалы")]
        public string ScaleShortName_Rus { get; set; }

        #region Models.IScaleName Members

        int IScaleName.scale_id
        {
            get => base.scale_id;
            set => base.scale_id = value;
        }

        #endregion
    }
}
