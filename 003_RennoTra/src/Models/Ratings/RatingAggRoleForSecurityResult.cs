/*
 * Rating result tied to a security and a role, with ids for the instrument, the role and the
 * company, plus the requested-code fields.
 */
using System;
using Efir.DataHub.Models.Models.Rating;

namespace RennoTra.Models.Ratings
{
    public class RatingAggRoleForSecurityResult : RatingAggResult, IRequestedCode
    {
        public bool IsEmpty { get; set; }

        public long? FinToolID { get; set; }

        public long? RoleId { get; set; }

        public long? FinInstID { get; set; }

        /// <summary>
        /// Only a RoleId of -1 marks an instrument row; null or any other id gives false.
        /// </summary>
        public bool IsFintool => RoleId == -1;

        public string RoleCode { get; set; }

        /// <summary>
        /// Tests RoleCode through IsNone, which is separate from IsFintool because that property
        /// reads RoleId.
        /// </summary>
        public bool IsInstrument() => RoleCode.IsNone();

        public string RequestedCode { get; set; }
        public string RequestedType { get; set; }
        public string RequestedCodeError { get; set; }

        public long GetSecondaryId()
        {
            // A null FinToolID maps to 0.
            if (FinToolID is null)
                return 0;
            return FinToolID.GetValueOrDefault();
        }
    }
}
