/*
 * Offers the bond calendar's event types as choices, taken from CalendarEvents.BondCalendar.
 */
using RennoTra.Models;

namespace RennoTra.Providers.ControlInitializers
{
    class DfaCalendarEventTypesInitializer : BaseCalendarEventTypesInitializer, IDfaCalendarEventTypesInitializer
    {
        public DfaCalendarEventTypesInitializer() : base(CalendarEvents.BondCalendar)
        {
        }
    }
}
