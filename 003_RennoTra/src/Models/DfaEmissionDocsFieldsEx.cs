/*
 * Emission document row with requested-code fields. GetSecondaryId returns the inherited Fintoolid
 * directly.
 */
using Efir.DataHub.Models.Models.Dfa;

namespace RennoTra.Models
{
    public class DfaEmissionDocsFieldsEx : EmissionDocsFields, IRequestedCode
    {
        public bool IsEmpty { get; set; }

        public string RequestedCode { get; set; }
        public string RequestedType { get; set; }
        public string RequestedCodeError { get; set; }
        public long GetSecondaryId()
        {
            return Fintoolid;
        }
    }
}
