// Stand-in for the DataHub service's model package (Efir.DataHub.Models), which its maker does not serve:
// only the types and members that the project uses, written from the project's callers.
using System;
using System.Collections.Generic;
using Efir.DataHub.Models.Requests.V2.System;

namespace Efir.DataHub.Models.Models.BridaZo
{
    public class ClientSupportAttach
    {
        public string FileName { get; set; }
        public string Base64Data { get; set; }
    }

    public class ClientSupportRequest
    {
        public string Title { get; set; }
        public string Body { get; set; }
        public string UserName { get; set; }
        public string UserPhone { get; set; }
        public string UserMail { get; set; }
        public string UserLogin { get; set; }
        public List<ClientSupportAttach> Attaches { get; set; }
        public StatisticsInfo AppInfo { get; set; }
    }

    public class GCurveOFZResponse
    {
        public DateTime? dt { get; set; }
        public decimal? beta0val { get; set; }
        public decimal? beta1val { get; set; }
        public decimal? beta2val { get; set; }
        public decimal? tauval { get; set; }
        public decimal? g1val { get; set; }
        public decimal? g2val { get; set; }
        public decimal? g3val { get; set; }
        public decimal? g4val { get; set; }
        public decimal? g5val { get; set; }
        public decimal? g6val { get; set; }
        public decimal? g7val { get; set; }
        public decimal? g8val { get; set; }
        public decimal? g9val { get; set; }
    }

    public class MetadataField
    {
    }
}
