/*
 * Fair value response that also records the code and type that were requested, any error for that
 * code, and an emptiness flag. GetSecondaryId exposes fintoolId through IRequestedCode.
 */
using Efir.DataHub.Models.Models.Risk;
using RennoTra.Models;

namespace DataHubAdapter
{
    public class FairValueResponseEx : FairValueResponse, IRequestedCode
    {
        public bool IsEmpty { get; set; }

        public string RequestedCode { get; set; }

        public string RequestedType { get; set; }

        public string RequestedCodeError { get; set; }

        public long fintoolId { get; set; }

        public long GetSecondaryId()
        {
            return fintoolId;
        }
    }
}
