/*
 * Holds one record keyed by FininstId, with a Grade string, a Prior value, a set of nullable
 * numeric factors, and the requested code, type and error text. GetSecondaryId hands FininstId out
 * as the secondary key.
 */
namespace RennoTra.Models
{
    public class GradeStats : IRequestedCode
    {
        public bool IsEmpty { get; set; }

        public long FininstId { get; set; }

        public string Grade { get; set; }

        public double? Likelihood { get; set; }

        /// <summary>
        /// Prior is the only non-nullable double here, so an unset value reads as 0 while the
        /// others read as null.
        /// </summary>
        public double Prior { get; set; }

        public double? Posterior { get; set; }

        public double? Strategic { get; set; }

        public double? Systemic { get; set; }

        public double? Monopoly { get; set; }

        public double? HasContracts { get; set; }

        public double? ContractsSum { get; set; }

        public double? Age { get; set; }

        public double? DefendantEquity { get; set; }

        public double? PlaintiffEquity { get; set; }

        public string RequestedCode { get; set; }

        public string RequestedType { get; set; }

        public string RequestedCodeError { get; set; }

        /// <summary>
        /// Returns FininstId unchanged; no other property affects the result.
        /// </summary>
        public long GetSecondaryId()
        {
            return FininstId;
        }
    }
}
