/*
 * Holds fixed lists of numeric line codes for RSBU statements, grouped by the balance sheet and
 * the financial results statement, each split into a first and a second sheet. Each list is a
 * public static array, so its order and content are shared by every reader of the class.
 */
using BridaZo.SparkReader.Models;

namespace BridaZo.FinancialReportsConverter
{
    internal static class RsbuCodes
    {
        /// <summary>
        /// Codes for the first balance-sheet sheet, ending with the 1600 line.
        /// </summary>
        public static readonly string[] BalanceFirstSheetCodes = new[]
        {
            "1110","1120","1130","1140","1150","1160","1170","1180","1190","1100",
            "1210","1220","1230","1240","1250","1260","1200","1600"
        };

        /// <summary>
        /// Codes for the second balance-sheet sheet, ending with the 1700 line.
        /// </summary>
        public static readonly string[] BalanceSecondSheetCodes = new[]
        {
            "1310","1320","1340","1350","1360","1370","1300",
            "1410","1420","1430","1450","1400",
            "1510","1520","1530","1540","1550","1500",
            "1700"
        };

        public static readonly string[] FinancialResultFirstSheetCodes = new[]
        {
            "2110","2120","2100",
            "2210","2220","2200",
            "2310","2320","2330","2340","2350","2300",
            "2310","2320","2330","2340","2530","2410","2411","2412","2460","2400"
        };

        public static readonly string[] FinancialResultSecondSheetCodes = new[]
        {
            "2510", "2520", "2530", "2500", "2900", "2910"
        };
    }
}
