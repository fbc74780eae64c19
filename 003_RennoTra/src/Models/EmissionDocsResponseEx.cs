/*
 * Wraps a list of extended emission document rows.
 */
using System.Collections.Generic;

namespace RennoTra.Models
{
    public class EmissionDocsResponseEx
    {
        public List<EmissionDocsFieldsEx> EmissionDocs { get; set; }
    }
}
