using Efir.DataHub.Models.Models.Archive;

namespace RennoTra.Models
{
    /// <summary>
    /// Bond yield row with requested-code fields. last_yield is a read-only alias of the inherited
    /// yield_last, and GetSecondaryId always returns 0, so these rows carry no secondary id.
    /// </summary>
    public class BondYieldsFieldsEx : BondYieldsFields, IRequestedCode
    {
        public bool IsEmpty { get; set; }

        public decimal? last_yield => yield_last;

        public string RequestedCode { get; set; }
        public string RequestedType { get; set; }
        public string RequestedCodeError { get; set; }
        public long GetSecondaryId()
        {
            return 0;
        }
    }
}
