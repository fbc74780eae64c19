/*
 * Base for aggregated rating requests that carries the requested-code fields and an empty flag;
 * GetSecondaryId returns ID, or 0 when ID is null.
 */
using Efir.DataHub.Models.Models;

namespace RennoTra.Models.Ratings
{
    public abstract class BaseAggregatedRatings : IFields, IRequestedCode
    {
        public bool IsEmpty { get; set; }

        public long? ID { get; set; }

        public string RequestedCode { get; set; }
        public string RequestedType { get; set; }
        public string RequestedCodeError { get; set; }

        public long GetSecondaryId() => ID ?? 0;
    }
}
