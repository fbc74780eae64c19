using RennoTra.Models;
using RennoTra.Providers;

namespace RennoTra.Commands
{
    /// <summary>
    /// Lists the fields of the corporate investment class table (CorpInvestClassFieldsEx).
    /// </summary>
    internal class CorpInvestClassFieldsCmd : BaseFieldsCommand<CorpInvestClassFieldsEx>
    {
        public CorpInvestClassFieldsCmd(IUniversalFieldsProvider fieldsProvider) : base(fieldsProvider)
        {
        }
    }
}
