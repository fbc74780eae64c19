/*
 * Counterparty row whose requested code and type fall back to the inherited source_id and
 * source_type until they are set explicitly. GetSecondaryId returns fininstid, or 0 when it is
 * null.
 */
using Efir.DataHub.Models.Models.Solvency;

namespace RennoTra.Models
{
    public class CounterpartyFieldsEx : CounterpartyFields, IRequestedCode
    {
        private string _requestedCode;
        private string _requestedType;

        public bool IsEmpty { get; set; }
        public string RequestedCode
        {
            // Assigning null restores the source_id fallback instead of storing null;
            // RequestedType behaves the same way with source_type.
            get => _requestedCode ?? source_id;
            set => _requestedCode = value;
        }
        public string RequestedType
        {
            get => _requestedType ?? source_type;
            set => _requestedType = value;
        }

        public string RequestedCodeError { get ; set; }

        public long GetSecondaryId()
        {
            return fininstid ?? 0;
        }
    }
}
