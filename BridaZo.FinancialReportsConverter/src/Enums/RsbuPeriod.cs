namespace BridaZo.FinancialReportsConverter.Enums
{
    /// <summary>
    /// Period column of an RSBU form; the value is written as the Column of a Value. The form's
    /// columns 1 and 2 are the line name and its code, so the periods start at column 3.
    /// </summary>
    public enum RsbuPeriod
    {
        Current = 3,
        Previous = 4,
        BeforePrevious = 5
    }
}
