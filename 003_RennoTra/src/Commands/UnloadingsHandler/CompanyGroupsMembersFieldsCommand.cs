/*
 * Binds the fields command base to the UniversalCompanyGroupsMembersFieldsEx model, labelled by
 * its Description attribute; the constructor only forwards the fields provider.
 */
using RennoTra.Models;
using RennoTra.Providers;
using System.ComponentModel;

namespace RennoTra.Commands.UnloadingsHandler
{
    [Description("Поля команды \"Список связанных компаний\"")]
    internal class CompanyGroupsMembersFieldsCommand : BaseFieldsCommand<UniversalCompanyGroupsMembersFieldsEx>
    {
        public CompanyGroupsMembersFieldsCommand(IUniversalFieldsProvider fieldsProvider) : base(fieldsProvider)
        { }
    }
}
