/*
 * Extends IFRS report list rows with request tracking and custom report fields: guid, fininstId,
 * status and update date. It exposes three base period members through ICustomReportListFields by
 * forwarding, so there is no separate storage.
 */
using Efir.DataHub.Models;
using Efir.DataHub.Models.Models.Emitent;
using System;

namespace RennoTra.Models
{
    public class MsfoCustomReportListFields : MsfoReportListFields, ICustomReportListFields, IRequestedCode
    {
        public string RequestedCode { get; set; }
        public string RequestedType { get; set; }
        public string RequestedCodeError { get; set; }
        public bool IsEmpty { get; set; }

        public string guid { get; set; }
        public long? fininstId { get; set; }
        public int? status { get; set; }
        public DateTime? update_date { get; set; }

        /// <summary>
        /// A null fininstId becomes 0.
        /// </summary>
        public long GetSecondaryId()
        {
            return fininstId ?? 0;
        }

        /// <summary>
        /// These are reachable only through an ICustomReportListFields reference, and reads and
        /// writes go to the base members.
        /// </summary>
        DateTime ICustomReportListFields.period_date { get => base.period_date; set => base.period_date = value; }
        string ICustomReportListFields.period_name { get => base.period_name; set => base.period_name = value; }
        int? ICustomReportListFields.counterpartyid { get => base.counterpartyid; set => base.counterpartyid = value; }
    }
}
