using RennoTra.Models;
using RennoTra.Providers;

namespace RennoTra.Commands
{
    /// <summary>
    /// Команда отображения полей состава инструмента "Индекс".
    /// </summary>
    internal class ConstituentColumnsFieldsCmd : BaseFieldsCommand<ConstituentColumns>
    {
        /// <summary>
        /// Field list follows the ConstituentColumns type argument.
        /// </summary>
        public ConstituentColumnsFieldsCmd(IUniversalFieldsProvider fieldsProvider) : base(fieldsProvider)
        {
        }
    }
}
