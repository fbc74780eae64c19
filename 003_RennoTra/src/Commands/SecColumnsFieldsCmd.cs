using Efir.DataHub.Models.Models.Moex;
using RennoTra.Providers;

namespace RennoTra.Commands
{
    /// <summary>
    /// Команда отображения полей состава рыночного набора.
    /// </summary>
    internal class SecColumnsFieldsCmd : BaseFieldsCommand<SecuritiesFields>
    {
        /// <summary>
        /// Uses the Moex SecuritiesFields type, not the Info one.
        /// </summary>
        public SecColumnsFieldsCmd(IUniversalFieldsProvider fieldsProvider) : base(fieldsProvider)
        {
        }
    }
}
