using RennoTra.Models;
using RennoTra.Providers;

namespace RennoTra.Commands
{
    /// <summary>
    /// Lists the fields of the end-of-day results (EndOfDayFieldsEx).
    /// </summary>
    internal class EndOfDayFieldsCmd : BaseFieldsCommand<EndOfDayFieldsEx>
    {
        public EndOfDayFieldsCmd(IUniversalFieldsProvider fieldsProvider) : base(fieldsProvider)
        {
        }
    }
}
