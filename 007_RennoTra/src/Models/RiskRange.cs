namespace RennoTra.Models
{
    /// <summary>
    /// Explicit values start at 1, so zero is not a valid range.
    /// </summary>
    public enum RiskRange
    {
        RiskRange1 = 1,
        RiskRange2 = 2,
        RiskRange3 = 3
    }
}
