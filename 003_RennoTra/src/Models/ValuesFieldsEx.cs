/*
 * Adds request-tracking fields to values records, with fintoolId as the secondary id.
 */
using Efir.DataHub.Models.Models;
using Efir.DataHub.Models.Models.Marking;
using System;

namespace RennoTra.Models
{
    public class ValuesFieldsEx : ValuesFields , IRequestedCode
    {
        public bool IsEmpty { get; set; }

        public String RequestedCode { get; set; }
        public String RequestedType { get; set; }
        public String RequestedCodeError { get; set; }

        public long GetSecondaryId()
        {
            return this.fintoolId;
        }
    }
}
