/*
 * Carries the arguments of an official-results request for one security, on top of the shared
 * Excel call parameters; DateTo may be left unset.
 */
using System;
using Common;
using RennoTra.Models;


namespace RennoTra.Providers
{
    public class MoexOfficialResultRequest : ExcelInvokeParams
    {
        public string SecId { get; set; }
        public string BoardId { get; set; }
        public string[] Fields { get; set; }
        public DateTime DateFrom { get; set; }
        public DateTime? DateTo { get; set; }
        public string Engine { get; set; }
        public string Market { get; set; }
        public TradingSession Session { get; set; }
    }
}
