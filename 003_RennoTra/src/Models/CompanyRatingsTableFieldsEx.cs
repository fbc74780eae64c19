/*
 * Adds requested-code fields and a settable nullable FininstId to the rating table row.
 * GetSecondaryId returns FininstId, or 0 when it has not been set.
 */
using Efir.DataHub.Models.Models.Rating;

namespace RennoTra.Models
{
    public class CompanyRatingsTableFieldsEx : CompanyRatingsTableFields, IRequestedCode
    {
        public bool IsEmpty { get; set; }

        public string RequestedCode { get; set; }
        public string RequestedType { get; set; }
        public string RequestedCodeError { get; set; }
        public long GetSecondaryId()
        {
            return FininstId ?? 0;
        }
        public long? FininstId { get; set; }
    }
}
