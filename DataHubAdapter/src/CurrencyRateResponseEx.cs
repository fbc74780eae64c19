/*
 * Extends the currency rate response with from and to strings and a date.
 */
using System;
using Efir.DataHub.Models.Models.Archive;

namespace DataHubAdapter
{
    public class CurrencyRateResponseEx : CurrencyRateResponse
    {
        public string from { get; set; }

        public string to { get; set; }

        public DateTime date { get; set; }
    }
}
