/*
 * Security rating result whose instrument id arrives as text; GetSecondaryId parses it, giving 0
 * for null, empty, non-numeric or out-of-range values.
 */
namespace RennoTra.Models.Ratings
{
    public class RatingAggSecurityResult : RatingAggResult, IRequestedCode
    {
        public bool IsEmpty { get; set; }

        public string FinToolID { get; set; }

        public string RequestedCode { get; set; }
        public string RequestedType { get; set; }
        public string RequestedCodeError { get; set; }

        public long GetSecondaryId()
        {
            if (!long.TryParse(FinToolID, out var finToolID))
            {
                return 0;
            }

            return finToolID;
        }
    }
}
