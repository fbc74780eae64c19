/*
 * Adds requested-code fields to the common data row. GetSecondaryId returns fintoolid, or 0 when
 * it is null.
 */
using Efir.DataHub.Models.Models.Nsd;

namespace RennoTra.Models
{
    public class CommonDataFieldsEx : CommonDataFields, IRequestedCode
    {
        public bool IsEmpty { get; set; }
        public string RequestedCode { get; set; }
        public string RequestedType { get; set; }
        public string RequestedCodeError { get; set; }

        public long GetSecondaryId()
        {
            return fintoolid ?? 0;
        }
    }
}
