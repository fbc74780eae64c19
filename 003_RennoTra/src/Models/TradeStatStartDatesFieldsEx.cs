/*
 * Adds request-tracking fields to trade statistics start date records, using fintoolId as the
 * secondary id.
 */
using Efir.DataHub.Models.Models;
using Efir.DataHub.Models.Models.Mifid;
using System;

namespace RennoTra.Models
{
    public class TradeStatStartDatesFieldsEx : TradeStatStartDatesFields, IRequestedCode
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
