/*
 * Company-level aggregated rating row: the inherited rating fields plus company identifiers and
 * names, the requested-code fields and an empty flag.
 */
namespace RennoTra.Models.Ratings
{
    public class CompanyAggRatings : BaseAggRatings, IRequestedCode
    {
        public bool IsEmpty { get; set; }

        public string RequestedCode { get; set; }
        public string RequestedType { get; set; }
        public string RequestedCodeError { get; set; }

        public bool? CompanyAggRating { get; set; }

        public long? FininstId { get; set; }

        public string INN { get; set; }

        public string OGRN { get; set; }

        public string TIN { get; set; }

        public string CompanyName { get; set; }

        public string CompanyFullName { get; set; }

        public string Rating { get; set; }

        public string RatingName { get; set; }

        /// <summary>
        /// Falls back to 0 when FininstId is null, so 0 stands for no company id.
        /// </summary>
        public long GetSecondaryId() => FininstId ?? 0;
    }
}
