/*
 * Adds IRequestedCode bookkeeping to a rating aggregate row. The secondary id comes from the
 * nullable FintoolId and falls back to 0 when it is null.
 */
using RennoTra.Models.Ratings;

namespace RennoTra.Models
{
    public class RatingSecurityByAgenciesParallelFields : RatingAggResult, IRequestedCode
    {

        #region IRequestedCode
        public bool IsEmpty { get; set; }
        public long? FintoolId { get; set; }

        public string RequestedCode { get; set; }
        public string RequestedType { get; set; }
        public string RequestedCodeError { get; set; }
        public long GetSecondaryId() => this.FintoolId ?? default;
        #endregion
    }
}
