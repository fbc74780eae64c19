/*
 * Default event row whose IssuerId is named in ExcludeFields and re-exposed read-only as
 * FininstId. The secondary id is Fintoolid, or 0 when that is null.
 */
using Efir.DataHub.Models.Models.Dfa;

namespace RennoTra.Models
{
    [ExcludeFields("IssuerId")]
    public class DfaDefaultEventsFieldsEx : DefaultEventsFields, IRequestedCode
    {
        public bool IsEmpty { get; set; }

        public string RequestedCode { get; set; }
        public string RequestedType { get; set; }
        public string RequestedCodeError { get; set; }
        public long? FininstId => base.IssuerId;
        public long GetSecondaryId()
        {
            return Fintoolid ?? 0;
        }
    }
}
