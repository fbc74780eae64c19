/*
 * Holds static lookup tables for company rating output: fixed orderings of agency names, rating
 * terms and rating scales, the field codes a user may request, and the mapping from those codes to
 * table column names. The private column-name constants are reachable only through
 * UiFieldToTableField, while ID_RATING, CODE and COMPANY_NAME are exposed directly.
 */
using System.Collections.Generic;

namespace RennoTra.EfirFunctions.Rating
{
    internal static class CompanyRatingsDictionaries
    {
        private const string TableFieldNameRa = "NAME_RA";
        private const string TableFieldDt = "DT";
        private const string TableFieldLast = "LAST";
        private const string TableFieldLastDt = "LAST_DT";
        private const string TableFieldChange = "CHANGE";
        private const string TableFieldForecast = "FORECAST";
        private const string TableFieldAdvanced = "ADVANCED";
        private const string TableFieldPrev = "PREV";
        private const string TableFieldPrevDt = "PREV_DT";

        public const string TableFieldIdRating = "ID_RATING";
        public const string TableFieldCode = "CODE";
        private const string TableFieldCodeType = "CODE_TYPE";
        public const string TableFieldCompanyName = "COMPANY_NAME";

        /// <summary>
        /// Agency names in a fixed sequence; because this is a List, IndexOf gives each name's
        /// position, and a name not listed gets -1.
        /// </summary>
        public static readonly List<string> AgenciesOrder = new List<string>
        {
            "Moody's",
            "Fitch Investors",
            "Standard & Poor's",
            "AKRA",
            "Expert RA",
            "DBRS",
            "JCR",
            "Dagong",
            "A.M. Best Company",
            "NRA",
            "RusRating",
            "AK&M",
            "RIA Rating",
            "Moody's Interfax",
        };

        /// <summary>
        /// Russian labels for rating terms: long-term, short-term and undefined.
        /// </summary>
        public static readonly List<string> TermsOrder = new List<string>
        {
            "Долгосрочный",
            "Краткосрочный",
            "Не определён"
        };

        /// <summary>
        /// Russian labels for rating scales: international, national, and the Kazakhstan and
        /// Ukraine national scales.
        /// </summary>
        public static readonly List<string> ScaleOrder = new List<string>
        {
            "Международная",
            "Национальная",
            "Нац.Казахстан",
            "Нац.Украина"
        };

        /// <summary>
        /// Holds the same nine codes, in the same order, as the keys of UiFieldToTableField, so
        /// adding a field means adding it in both places.
        /// </summary>
        public static readonly string[] AllFields =
        {
            "Last",
            "LastDate",
            "Change",
            "Outlook",
            "Advanced",
            "NameRA",
            "DateRA",
            "Prev",
            "PrevDate"
        };

        /// <summary>
        /// Uses the default string comparer, so lookups are case-sensitive: "last" is not found.
        /// Note that Outlook maps to FORECAST and DateRA to DT.
        /// </summary>
        public static readonly Dictionary<string, string> UiFieldToTableField = new Dictionary<string, string>{
            { "Last", TableFieldLast },
            { "LastDate", TableFieldLastDt },
            { "Change", TableFieldChange },
            { "Outlook", TableFieldForecast },
            { "Advanced", TableFieldAdvanced },
            { "NameRA", TableFieldNameRa },
            { "DateRA", TableFieldDt },
            { "Prev", TableFieldPrev },
            { "PrevDate", TableFieldPrevDt },
        };
    }
}
