/*
 * Wraps a list of timetable field records for deserializing a timetable response.
 */
using System.Collections.Generic;
using RennoTra.Models;

namespace DataHubAdapter.Models
{
    internal class DfaTimetableResponse
    {
        public List<DfaTimeTableFieldsEx> TimetableFields { get; set; }
    }
}
