namespace BridaZo.FinancialReportsConverter.Enums
{
    /// <summary>
    /// Scale of the figures of an MSFO report: 1 000, 1 000 000 or 1 000 000 000.
    /// </summary>
    public enum MoneyUnit
    {
        Thousand,
        Million,
        Billion
    }
}
