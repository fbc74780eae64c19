/*
 * Holds rating field names as string constants, so code refers to them by symbol rather than by
 * repeated literals.
 */
namespace RennoTra.Providers
{
    public static class RatingsField
    {
        public const string FieldName = "Name";
        public const string FieldLast = "Last";
        public const string FieldOutlook = "Outlook";
        public const string FieldChange = "Change";
        public const string FieldTime = "Time";
        public const string FieldRole = "Role";
        public const string FieldAgency = "Agency";
        public const string FieldDate = "Date";
        public const string FieldLastDate = "LastDate";
        public const string FieldAdvanced = "Advanced";
        
        /// <summary>
        /// This second group adds the RA-suffixed and previous-value names. Every constant's value
        /// is its name without the Field prefix.
        /// </summary>
        public const string FieldNameRA = "NameRA";
        public const string FieldDateRA = "DateRA";
        public const string FieldPrev = "Prev";
        public const string FieldPrevDate = "PrevDate";
    }
}
