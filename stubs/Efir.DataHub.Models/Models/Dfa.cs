// Stand-in for the DataHub service's model package (Efir.DataHub.Models), which its maker does not serve:
// only the types and members that the project uses, written from the project's callers.
using System;
using System.Collections.Generic;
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
        public long IdTypeFintool { get; set; }
        public long? IdTypeGroup { get; set; }
        public long Fintoolid { get; set; }
    }

    public class CommonDataFields : IFields
    {
        public DateTime? UpdateDate { get; set; }
        public string RegCode { get; set; }
        public string ShortNameRus { get; set; }
        public string Isin { get; set; }
        public int rn { get; set; }
        public long Fintoolid { get; set; }
        public string FullNameRus { get; set; }
    }

    public class DefaultEventsFields : IFields
    {
        public long? IssuerId { get; set; }
        public long? Fintoolid { get; set; }
    }

    public class DfaTimeTableFields : IFields
    {
        public long? Id { get; set; }
    }

    public class EmissionDocsFields : IFields
    {
        public long Fintoolid { get; set; }
        public string Link { get; set; }
    }

    public class EmitentsFields : IFields
    {
        public long? Fininstid { get; set; }
        public string ShortNameRus { get; set; }
    }

    public class FintoolCodesFields : IFields
    {
        public long? IdCode { get; set; }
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
        public long Fintoolid { get; set; }
        public DateTime? BeginPeriod { get; set; }
        public DateTime? EndPeriod { get; set; }
        public string StartPoint { get; set; }
        public string ModelType { get; set; }
        public int? ShiftFixDate { get; set; }
        public string ShiftFixDatePeriodType { get; set; }
        public int? ShiftPubDate { get; set; }
        public string ShiftPubDatePeriodType { get; set; }
        public IEnumerable<FloaterDataBases> Bases { get; set; }
    }

    public class ListOrgRolesFields : IFields
    {
        public long Id { get; set; }
        public string Code { get; set; }
        public string ShortNameRus { get; set; }
        public string FullNameRus { get; set; }
        public string ShortNameEng { get; set; }
    }

    public class OrganizersFields : IFields
    {
        public long Fintoolid { get; set; }
        public int? Fininstid { get; set; }
        public long? IdOrgRole { get; set; }
    }

    public class TimetableFields : IFields
    {
        public long? Fintoolid { get; set; }
    }

    public class TypeGroupsFields : IFields
    {
        public long Id { get; set; }
        public string ShortNameRus { get; set; }
    }

    public class TypesFields : IFields
    {
        public long? IdTypeGroup { get; set; }
        public long Id { get; set; }
        public string ShortNameRus { get; set; }
        public string FullNameRus { get; set; }
    }
}
