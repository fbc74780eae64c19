/*
 * Turns a digit character into its value, so '7' gives 7.
 */
namespace BridaZo.FinancialReportsConverter.Extensions
{
    internal static class CharExtensions
    {
        public static int DigitToInt(this char c)
        {
            return c - '0';
        }
    }
}
