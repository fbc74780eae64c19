/*
 * Binds BaseFieldsCommand to EmissionDocField and forwards the provider. A Description attribute
 * labels it "Fields of the command 'Emission documents'".
 */
using RennoTra.Models;
using RennoTra.Providers;
using System.ComponentModel;

namespace RennoTra.Commands
{
    [Description("Поля команды \"Эмиссионные документы\"")]
    internal class EmissionDocsFieldsCmd : BaseFieldsCommand<EmissionDocField>
    {
        public EmissionDocsFieldsCmd(IUniversalFieldsProvider fieldsProvider) : base(fieldsProvider) { }
    }
}
