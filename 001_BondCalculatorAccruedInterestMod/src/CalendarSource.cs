namespace BondCalculator.AccruedInterest.Models
{
    /// <summary>
    /// Says whether ShiftDays counts calendar days or workdays.
    /// </summary>
    public enum CalendarSource
    {
        Calendar,
        Workdays
    }
}
