/*
 * Request-tracking record for history aggregation results, whose secondary id is IdIss, or 0 when
 * it is null.
 */
using Efir.DataHub.Models.Models;

namespace RennoTra.Models
{
    public class EfirHistoryAggFields:  IFields, IRequestedCode
    {
        public bool IsEmpty { get; set; }

        public string RequestedCode { get; set; }
        public string RequestedType { get; set; }
        public string RequestedCodeError { get; set; }

        public long? IdIss { get; set; }

        public long GetSecondaryId()
        {
            return IdIss ?? 0;
        }
    }
}
