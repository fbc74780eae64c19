/*
 * Binds the event-type validator to the CalendarEvents.BondCalendar list, so this calendar's
 * selections are checked against it.
 */
using RennoTra.Models;

namespace RennoTra.Providers.ControlValidators
{
    class DfaCalendarEventTypesValidator : BaseCalendarEventTypesValidator, IDfaCalendarEventTypesValidator
    {
        public DfaCalendarEventTypesValidator() : base(CalendarEvents.BondCalendar) { }
    }
}
