using RennoTra.Models;
using RennoTra.Providers;

namespace RennoTra.Commands
{
    /// <summary>
    /// Команда отображения полей рейтингов выпусков.
    /// </summary>
    internal class RatingFieldsCmd : BaseFieldsCommand<RatingField>
    {
        /// <summary>
        /// Lists the fields of RatingField.
        /// </summary>
        public RatingFieldsCmd(IUniversalFieldsProvider fieldsProvider) : base(fieldsProvider)
        {
        }
    }
}
