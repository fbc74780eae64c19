using RennoTra.Models;
using RennoTra.Providers;

namespace RennoTra.Commands
{
    /// <summary>
    /// Команда отображения полей действия рейтинга.
    /// </summary>
    internal class RatingActionFieldsCmd : BaseFieldsCommand<RatingActionField>
    {
        /// <summary>
        /// Lists the fields of RatingActionField.
        /// </summary>
        public RatingActionFieldsCmd(IUniversalFieldsProvider fieldsProvider) : base(fieldsProvider)
        {
        }
    }
}
