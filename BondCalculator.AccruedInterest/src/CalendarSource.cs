namespace BondCalculator.AccruedInterest.Models
{
    /// <summary>
    /// Says whether ShiftDays counts calendar days or workdays.
    /// </summary>
    public enum CalendarSource
    {
        Calendar,
        Workdays,
        // Callers in the add-in name the calendar-day default this way.
        Calendars = Calendar
    }
}
