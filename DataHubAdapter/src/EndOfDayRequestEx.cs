/*
 * Extends the end-of-day archive request with a typed code and error text.
 */
using System;
using Efir.DataHub.Models.Requests.V2.Archive;

namespace DataHubAdapter
{
    public class EndOfDayRequestEx : EndOfDayRequest, ICodeError
    {
        public TypedId Code { get; set; }

        public string Error { get; set; }
    }
}
