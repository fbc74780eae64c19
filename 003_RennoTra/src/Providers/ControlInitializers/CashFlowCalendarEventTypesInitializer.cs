/*
 * Offers the cash-flow calendar's event types as choices, taken from
 * CalendarEvents.CashFlowCalendar.
 */
using RennoTra.Models;

namespace RennoTra.Providers.ControlInitializers
{
    class CashFlowCalendarEventTypesInitializer : BaseCalendarEventTypesInitializer, ICashFlowCalendarEventTypesInitializer
    {
        public CashFlowCalendarEventTypesInitializer() : base(CalendarEvents.CashFlowCalendar)
        {
        }
    }
}
