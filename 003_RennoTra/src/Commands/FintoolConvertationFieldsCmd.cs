using RennoTra.Models;
using RennoTra.Providers;

namespace RennoTra.Commands
{
    /// <summary>
    /// Lists the fields of the instrument conversion table (FintoolConvertationFieldsEx).
    /// </summary>
    internal class FintoolConvertationFieldsCmd : BaseFieldsCommand<FintoolConvertationFieldsEx>
    {
        public FintoolConvertationFieldsCmd(IUniversalFieldsProvider fieldsProvider) : base(fieldsProvider)
        {
        }
    }
}
