using RennoTra.Models;
using RennoTra.Providers;

namespace RennoTra.Commands
{
    /// <summary>
    /// Lists the fields of the end-of-day results on exchanges (EndOfDayOnExchangeFieldsEx).
    /// </summary>
    internal class EndOfDayOnExchangesFieldsCmd : BaseFieldsCommand<EndOfDayOnExchangeFieldsEx>
    {
        public EndOfDayOnExchangesFieldsCmd(IUniversalFieldsProvider fieldsProvider) : base(fieldsProvider)
        {
        }
    }
}
