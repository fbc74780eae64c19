using RennoTra.Models;
using RennoTra.Providers;

namespace RennoTra.Commands
{
    /// <summary>
    /// Lists the fields of the holiday calendar (HolidaysFields).
    /// </summary>
    internal class HolidayCalendarFieldsCmd : BaseFieldsCommand<Efir.DataHub.Models.Models.Info.HolidaysFields>
    {
        public HolidayCalendarFieldsCmd(IUniversalFieldsProvider fieldsProvider) : base(fieldsProvider)
        {
        }
    }
}
