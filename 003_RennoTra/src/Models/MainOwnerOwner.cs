/*
 * Extends an owner entry with request tracking and company identity fields for IMainOwner and
 * ICompanyInfo. The entry is keyed by FininstId, with 0 when it is null.
 */
using Efir.DataHub.Models;
using Efir.DataHub.Models.Models.Scoring;

namespace RennoTra.Models
{
    public class MainOwnerOwner : Owner, IMainOwner, ICompanyInfo
    {
        public bool IsEmpty { get; set; }

        public string RequestedCode { get; set; }
        public string RequestedType { get; set; }

        public string RequestedCodeError { get; set; }

        public long? FininstId { get; set; }

        public string company_shortname { get; set; }

        public long? company_sparkid { get; set; }

        public string company_inn { get; set; }

        public string company_ogrn { get; set; }

        public long GetSecondaryId() { return FininstId ?? 0; }
    }
}
