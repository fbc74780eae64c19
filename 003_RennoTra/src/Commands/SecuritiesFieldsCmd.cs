/*
 * Fields-list command for the info-model SecuritiesFields type. Its constructor just forwards the
 * provider to the base.
 */
using Efir.DataHub.Models.Models.Info;
using RennoTra.Providers;

namespace RennoTra.Commands
{
    /// <summary>
    /// Команда отображение полей выпусков.
    /// </summary>
    internal class SecuritiesFieldsCmd : BaseFieldsCommand<SecuritiesFields>
    {
        public SecuritiesFieldsCmd(IUniversalFieldsProvider fieldsProvider) : base(fieldsProvider)
        {
        }
    }
}
