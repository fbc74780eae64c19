/*
 * Fixed average working-day counts for spans from one week to two months, held as static readonly
 * integers.
 */
namespace BridaZo.BondCalculator.Consts
{
    internal static class AverageWorkingDays
    {
        internal static readonly int PerWeek = 5;
        internal static readonly int Per2Months = 43;
        internal static readonly int PerMonth = 21;
        internal static readonly int Per3Weeks = 15;
        internal static readonly int Per2Weeks = 10;
    }
}
