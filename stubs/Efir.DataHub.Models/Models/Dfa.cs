// Stand-in for the DataHub service's model package (Efir.DataHub.Models), which its maker does not serve:
// only the types and members that the project uses, written from the project's callers.
using System;
using Efir.DataHub.Models.Models;

namespace Efir.DataHub.Models.Models.Dfa
{
    public class AuctionDataFields : IFields
    {
        public DateTime? EndDistDate { get; set; }
        public long? Fintoolid { get; set; }
    }

    public class ClassificationFields : IFields
    {
        public string IdTypeFintool { get; set; }
        public long? IdTypeGroup { get; set; }
    }

    public class CommonDataFields : IFields
    {
        public DateTime? UpdateDate { get; set; }
        public string RegCode { get; set; }
    }

    public class DefaultEventsFields : IFields
    {
        public long? IssuerId { get; set; }
    }

    public class DfaTimeTableFields : IFields
    {
        public long? Id { get; set; }
    }

    public class EmissionDocsFields : IFields
    {
        public long? Fintoolid { get; set; }
        public string Link { get; set; }
    }

    public class EmitentsFields : IFields
    {
    }

    public class FintoolCodesFields : IFields
    {
        public string IdCode { get; set; }
        public long? Fintoolid { get; set; }
        public string Code { get; set; }
        public string Inn { get; set; }
        public long? Fininstid { get; set; }
        public string Isin { get; set; }
        public string Okpo { get; set; }
        public string RegCode { get; set; }
        public long? Sparkid { get; set; }
        public DateTime? FromDate { get; set; }
        public DateTime? UpToDate { get; set; }
    }

    public class FloaterDataBases
    {
        public long Fintoolid { get; set; }
    }

    public class FloaterDataFields : IFields
    {
    }

    public class ListOrgRolesFields : IFields
    {
        public long? Id { get; set; }
        public string Code { get; set; }
        public string ShortNameRus { get; set; }
        public string FullNameRus { get; set; }
        public string ShortNameEng { get; set; }
        public long id { get; set; }
    }

    public class OrganizersFields : IFields
    {
        public long? Fintoolid { get; set; }
        public int? Fininstid { get; set; }
        public long? IdOrgRole { get; set; }
    }

    public class TimetableFields : IFields
    {
    }

    public class TypeGroupsFields : IFields
    {
        public long Id { get; set; }
        public string ShortNameRus { get; set; }
    }

    public class TypesFields : IFields
    {
        public string IdTypeGroup { get; set; }
        public long Id { get; set; }
        public string ShortNameRus { get; set; }
        public string FullNameRus { get; set; }
    }
}
