using RennoTra.Models;
using RennoTra.Providers;

namespace RennoTra.Commands
{
    /// <summary>
    /// Lists the fields of the Moscow Exchange securities table (SecuritiesFieldsEx).
    /// </summary>
    internal class MoexSecuritiesFieldsCmd : BaseFieldsCommand<SecuritiesFieldsEx>
    {
        public MoexSecuritiesFieldsCmd(IUniversalFieldsProvider fieldsProvider) : base(fieldsProvider)
        {
        }
    }
}
