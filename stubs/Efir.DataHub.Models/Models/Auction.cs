// Stand-in for the DataHub service's model package (Efir.DataHub.Models), which its maker does not serve:
// only the types and members that the project uses, written from the project's callers.
using System;
using Efir.DataHub.Models.Models;

namespace Efir.DataHub.Models.Models.Auction
{
    public class DfaAuctionsFields : IFields
    {
        public DateTime? beginDistDate { get; set; }
        public DateTime? endDistDate { get; set; }
    }
}
