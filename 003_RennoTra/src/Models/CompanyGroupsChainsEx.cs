using Efir.DataHub.Models.Models.Emitent;

namespace RennoTra.Models
{
    /// <summary>
    /// Chain row with requested code fields. The secondary id is the requested company's Garrino
    /// id, or 0 when absent.
    /// </summary>
    public class CompanyGroupsChainsEx : CompanyGroupsChains, IRequestedCode
    {

        public bool IsEmpty { get; set; }

        public string RequestedCode { get; set; }
        public string RequestedType { get; set; }
        public string RequestedCodeError { get; set; }
        public long GetSecondaryId()
        {
            return member_fininstid ?? 0;
        }
    }
}
