/*
 * Aggregated company rating row with requested-code fields, whose secondary id is parsed from the
 * inherited code string.
 */
using Efir.DataHub.Models.Models.Rating;

namespace RennoTra.Models
{
    public class CompanyRatingsAggFieldsEx : CompanyRatingsAggFields, IRequestedCode
    {
        public bool IsEmpty { get; set; }

        public string RequestedCode { get; set; }
        public string RequestedType { get; set; }
        public string RequestedCodeError { get; set; }
        public long GetSecondaryId()
        {
            // Example: code "12345" gives 12345, while null or "A1" fails to parse and gives 0.
            if (!long.TryParse(code, out long result))
                return 0;
            return result;
        }
    }
}
