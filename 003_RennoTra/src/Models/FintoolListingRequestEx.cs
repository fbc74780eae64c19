/*
 * Adds an optional IdIss to the fintool listing request.
 */
using Efir.DataHub.Models.Requests.V2.Info;

namespace RennoTra.Models
{
    public class FintoolListingRequestEx : FintoolListingRequest
    {
        public long? IdIss { get; set; }
    }
}
