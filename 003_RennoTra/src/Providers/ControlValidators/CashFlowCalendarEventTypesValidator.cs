/*
 * Binds the event-type validator to the CalendarEvents.CashFlowCalendar list, so cash-flow
 * calendar selections are checked against it.
 */
using RennoTra.Models;

namespace RennoTra.Providers.ControlValidators
{
    class CashFlowCalendarEventTypesValidator : BaseCalendarEventTypesValidator, ICashFlowCalendarEventTypesValidator
    {
        public CashFlowCalendarEventTypesValidator() : base(CalendarEvents.CashFlowCalendar) { }
    }
}
