/*
 * Holds one row of market activity figures. Prices, averages and last dates are nullable so they
 * can be absent. Counts and the volume and value sums are non-nullable and default to zero.
 */
using System;

namespace RennoTra.Commands.UnloadingsHandler
{
    class MarketActivityReport
    {
        public decimal? BID_LAST { get; set; }
        public decimal? ASK_LAST { get; set; }
        public decimal? BID_HIGH { get; set; }
        public decimal? ASK_LOW { get; set; }
        public decimal? WAP_AVG { get; set; }
        public int WAP_COUNT { get; set; }
        public long TRADE_COUNT { get; set; }
        public decimal? PRICE_AVG { get; set; }
        public int PRICE_COUNT { get; set; }
        public long VOL_SUM { get; set; }
        public decimal VAL_SUM { get; set; }
        public DateTime? WAP_DATE_LAST { get; set; }
        public DateTime? PRICE_DATE_LAST { get; set; }
        public decimal? BID_AVG { get; set; }
        public decimal? ASK_AVG { get; set; }
    }
}
