/*
 * Picks the company name column code for a display style and language.
 */
using Common;
using RennoTra.Models;

namespace RennoTra.EfirFunctions.Rating
{
    internal static class ShowCompanyNameExt
    {
        /// <summary>
        /// Russian selects the RUS column, and every other language falls back to the ENG column.
        /// </summary>
        public static string GetCompanyNameCode(this ShowCompanyName showCompanyName, Language language)
        {
            switch (showCompanyName)
            {
                // Each case differs only in the source suffix, SPARK or NRD, or none for this
                // default source.
                case ShowCompanyName.FullBridaZo:
                    return language switch
                    {
                        Language.Russian => "FULLNAME_RUS",
                        _ => "FULLNAME_ENG",
                    };
                case ShowCompanyName.ShortSpark:
                    return language switch
                    {
                        Language.Russian => "SHORTNAME_RUS_SPARK",
                        _ => "SHORTNAME_ENG_SPARK",
                    };
                case ShowCompanyName.FullSpark:
                    return language switch
                    {
                        Language.Russian => "FULLNAME_RUS_SPARK",
                        _ => "FULLNAME_ENG_SPARK",
                    };
                case ShowCompanyName.ShortNrd:
                    return language switch
                    {
                        Language.Russian => "SHORTNAME_RUS_NRD",
                        _ => "SHORTNAME_ENG_NRD",
                    };
                case ShowCompanyName.FullNrd:
                    return language switch
                    {
                        Language.Russian => "FULLNAME_RUS_NRD",
                        _ => "FULLNAME_ENG_NRD",
                    };
                // Unlisted enum values are handled like ShortBridaZo, so any input returns a short
                // name code.
                case ShowCompanyName.ShortBridaZo:
                default:
                    return language switch
                    {
                        Language.Russian => "SHORTNAME_RUS",
                        _ => "SHORTNAME_ENG",
                    };
            }
        }
    }
}
