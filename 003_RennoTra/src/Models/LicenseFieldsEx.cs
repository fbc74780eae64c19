/*
 * Extends license rows so that the requested code and type fall back to the row's own source_id
 * and source_type. The secondary id is parsed from source_id, not from RequestedCode.
 */
using Efir.DataHub.Models;
using Efir.DataHub.Models.Models.Solvency;

namespace RennoTra.Models
{
    public class LicenseFieldsEx : LicenseFields, IRequestedCode
    {
        private string _requestedCode;
        private string _requestedType;

        public bool IsEmpty { get; set; }

        public string RequestedCode
        {
            // A value that was never set, or was set to null, falls back to source_id.
            get => _requestedCode ?? source_id;
            set => _requestedCode = value;
        }

        public string RequestedType
        {
            get => _requestedType ?? source_type;
            set => _requestedType = value;
        }

        public string RequestedCodeError { get; set; }

        public long GetSecondaryId()
        {
            // For example, "123" gives 123, while null or "A1" gives 0.
            return long.TryParse(source_id, out var id) ? id : 0;
        }
    }
}
