using RennoTra.Models;
using RennoTra.Providers;

namespace RennoTra.Commands
{
    /// <summary>
    /// Lists the fields of the bond auction data table (AuctionDataFieldsEx).
    /// </summary>
    internal class AuctionDataFieldsCmd : BaseFieldsCommand<AuctionDataFieldsEx>
    {
        public AuctionDataFieldsCmd(IUniversalFieldsProvider fieldsProvider) : base(fieldsProvider)
        {
        }
    }
}
