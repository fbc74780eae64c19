/*
 * Holds the parameters of a historical aggregation query: the instrument by ISIN or issuer id, a
 * date range and step, the official flag, requested fields and aggregations, and a trade site or
 * exchange/board identifier.
 */
using DataHubAdapter;
using Efir.DataHub.Models.Models.Archive;
using Efir.DataHub.Models.Requests.V2.Archive;
using RennoTra.Caches;
using RennoTra.Models;
using RennoTra.SystemEx;
using System;
using Common;

namespace RennoTra.Providers
{
    public class HistoryAggRequest : ExcelInvokeParams
    {
        public string Isin { get; set; }
        public DateTime DateFrom { get; set; }
        public DateTime DateTo { get; set; }
        public string Step { get; set; }
        public bool Official { get; set; }
        public string[] Fields { get; set; }
        public string[] Aggregations { get; set; }
        public string TradeSite { get; set; }
        public string ExchangeIdOrBoardId { get; set; }
        public long? IdIss { get; set; }
    }
}
