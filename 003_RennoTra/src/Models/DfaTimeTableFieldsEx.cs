/*
 * Adds request-tracking fields to DFA timetable rows and keys them by instrument id. A missing id
 * becomes 0.
 */
using Efir.DataHub.Models;
using Efir.DataHub.Models.Models.Dfa;

namespace RennoTra.Models
{
    public class DfaTimeTableFieldsEx : TimetableFields, IRequestedCode
    {
        public bool IsEmpty { get; set; }

        public string RequestedCode { get; set; }

        public string RequestedType { get; set; }

        public string RequestedCodeError { get; set; }

        public long GetSecondaryId()
        {
            return Fintoolid ?? 0;
        }
    }
}
