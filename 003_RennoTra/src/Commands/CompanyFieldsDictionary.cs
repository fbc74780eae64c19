using RennoTra.Models;
using RennoTra.Providers;

namespace RennoTra.Commands
{
    /// <summary>
    /// Lists the fields of the companies dictionary (EmitentsFieldsReduced, the columns its form offers).
    /// </summary>
    internal class CompanyFieldsDictionary : BaseFieldsCommand<EmitentsFieldsReduced>
    {
        public CompanyFieldsDictionary(IUniversalFieldsProvider fieldsProvider) : base(fieldsProvider)
        {
        }
    }
}
