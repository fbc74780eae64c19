/*
 * Kinds of calculation a record can report; Typical is the only member.
 */
namespace BondCalculator.AccruedInterest.Models
{
    public enum CalculationType
    {
        Typical
    }
}
