using RennoTra.Models;
using RennoTra.Providers;

namespace RennoTra.Commands
{
    /// <summary>
    /// Lists the fields of the instrument listing table (FintoolListingFieldsEx).
    /// </summary>
    internal class FintoolListingFieldsCmd : BaseFieldsCommand<FintoolListingFieldsEx>
    {
        public FintoolListingFieldsCmd(IUniversalFieldsProvider fieldsProvider) : base(fieldsProvider)
        {
        }
    }
}
