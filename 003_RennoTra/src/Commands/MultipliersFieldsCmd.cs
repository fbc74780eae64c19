/*
 * Fields-list command for MultipliersFieldsEx. All behaviour comes from BaseFieldsCommand, which
 * receives the fields provider.
 */
using RennoTra.Models;
using RennoTra.Providers;

namespace RennoTra.Commands
{
    /// <summary>
    /// Команда отображения полей мультипликаторов.
    /// </summary>
    internal class MultipliersFieldsCmd : BaseFieldsCommand<RennoTra.Models.MultipliersFieldsEx>
    {
        public MultipliersFieldsCmd(IUniversalFieldsProvider fieldsProvider) : base(fieldsProvider)
        {
        }
    }
}
