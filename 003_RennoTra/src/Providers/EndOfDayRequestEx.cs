/*
 * Extends the archive end-of-day request with a typed code and error text, implementing
 * ICodeError.
 */
using System;
using DataHubAdapter;

namespace RennoTra.Providers
{
    internal class EndOfDayRequestEx : Efir.DataHub.Models.Requests.V2.Archive.EndOfDayRequest, ICodeError
    {
        public TypedId Code { get; set; }

        /// <summary>
        /// Starts as null until an error text is assigned.
        /// </summary>
        public string Error { get; set; } = null;
    }
}
