/*
 * Binds BaseFieldsCommand to DfaEmissionDocsFieldsEx and forwards the provider. A Description
 * attribute labels it "Fields of the command 'Emission documents (ЦФА)'".
 */
using RennoTra.Models;
using RennoTra.Providers;
using System.ComponentModel;

namespace RennoTra.Commands
{
    [Description("Поля команды \"Эмиссионные документы (ЦФА)\"")]
    internal class DfaEmissionDocsFieldsCmd : BaseFieldsCommand<DfaEmissionDocsFieldsEx>
    {
        public DfaEmissionDocsFieldsCmd(IUniversalFieldsProvider fieldsProvider) : base(fieldsProvider) { }
    }
}
