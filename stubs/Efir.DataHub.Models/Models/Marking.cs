// Stand-in for the DataHub service's model package (Efir.DataHub.Models), which its maker does not serve:
// only the types and members that the project uses, written from the project's callers.
using System;
using System.Collections.Generic;
using Efir.DataHub.Models.Models;

namespace Efir.DataHub.Models.Models.Marking
{
    public class CodesClassificators
    {
        public long? id_group { get; set; }
        public string id_code { get; set; }
        public DateTime? from_date { get; set; }
        public DateTime? up_to_date { get; set; }
        public string shortname_rus { get; set; }
        public string fullname_rus { get; set; }
    }

    public class CodesFields : IFields
    {
        public long? id_group { get; set; }
        public IEnumerable<CodesClassificators> classificatiors { get; set; }
        public string shortname_rus { get; set; }
        public string fullname_rus { get; set; }
    }

    public class RulesFields : IFields
    {
        public long? id_group { get; set; }
        public string id_code { get; set; }
        public string shortname_rus { get; set; }
        public string fullname_rus { get; set; }
    }

    public class ValuesFields : IFields
    {
        public long fintoolId { get; set; }
    }
}
