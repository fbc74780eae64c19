/*
 * Bond default row extended with instrument descriptors, an EndDate, a derived EventPeriod and
 * requested-code fields; the secondary id is the settable FintoolId.
 */
using Efir.DataHub.Models.Models.Bond;
using System;

namespace RennoTra.Models
{
    public class DefaultsTableFieldsEx : DefaultsTableFields, IInstrumentFields, IRequestedCode
    {
        public bool IsEmpty { get; set; }
        public string NickName { get; set; }

        public string ISINCode { get; set; }

        public string RegCode { get; set; }

        public string Country { get; set; }

        public string SecurityType { get; set; }
        public DateTime EndDate { get; set; }

        /// <summary>
        /// Counts the days from pay_date to the earlier of real_pay_date and EndDate, using EndDate
        /// when real_pay_date is null, and returns null when pay_date is missing. Example: with
        /// pay_date on day 0, real_pay_date on day 10 and EndDate on day 5, the result is 5.
        /// Partial days are truncated, and the result is negative when the chosen date falls before
        /// pay_date.
        /// </summary>
        public int? EventPeriod
        {
            get
            {
                if (!pay_date.HasValue)
                    return null;

                DateTime date = real_pay_date ?? EndDate;
                if (EndDate < date)
                    date = EndDate;
                return (int)(date - pay_date.Value).TotalDays;
            }
        }

        public string RequestedCode { get; set; }
        public string RequestedType { get; set; }
        public string RequestedCodeError { get; set; }

        public long FintoolId { get; set; }
        
        public long GetSecondaryId()
        {
            return FintoolId;
        }
    }
}
