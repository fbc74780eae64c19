using RennoTra.Models;
using RennoTra.Providers;

namespace RennoTra.Commands
{
    /// <summary>
    /// Команда отображение полей доступных режимов.
    /// </summary>
    internal class BoardFieldsCmd : BaseFieldsCommand<BoardField>
    {
        /// <summary>
        /// Lists the fields of BoardField.
        /// </summary>
        public BoardFieldsCmd(IUniversalFieldsProvider fieldsProvider) : base(fieldsProvider)
        {
        }
    }
}
