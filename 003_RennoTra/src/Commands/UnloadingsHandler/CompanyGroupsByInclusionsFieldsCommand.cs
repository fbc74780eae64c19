/*
 * Binds the fields command base to the CompanyGroupsByInclusionsFieldsEx model, labelled by its
 * Description attribute; the constructor only forwards the fields provider.
 */
using RennoTra.Models;
using RennoTra.Providers;
using System.ComponentModel;

namespace RennoTra.Commands.UnloadingsHandler
{
    [Description("Поля команды \"Группы по ID компаний\"")]
    internal class CompanyGroupsByInclusionsFieldsCommand : BaseFieldsCommand<CompanyGroupsByInclusionsFieldsEx>
    {
        public CompanyGroupsByInclusionsFieldsCommand(IUniversalFieldsProvider fieldsProvider) : base(fieldsProvider)
        { }
    }
}
