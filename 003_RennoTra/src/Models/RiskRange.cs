/*
 * Risk ranges 1 to 3, with Undefined at 0 as the default. TradingSession, TwoYears and Range3
 * alias the three ranges.
 */
namespace RennoTra.Models
{
    public enum RiskRange
    {
        RiskRange1 = 1,
        RiskRange2 = 2,
        RiskRange3 = 3,

        Undefined = 0,
        TradingSession = RiskRange1,
        TwoYears = RiskRange2,
        Range3 = RiskRange3,
    }
}
