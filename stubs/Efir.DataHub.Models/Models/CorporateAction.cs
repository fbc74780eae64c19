// Stand-in for the DataHub service's model package (Efir.DataHub.Models), which its maker does not serve:
// only the types and members that the project uses, written from the project's callers.
using System;
using System.Collections.Generic;
using Efir.DataHub.Models.Models;

namespace Efir.DataHub.Models.Models.CorporateAction
{
    public class ActionField
    {
        public string NoteRus { get; set; }
        public string NoteEng { get; set; }
        public string FieldType { get; set; }
        public long? ID { get; set; }
        public string Name { get; set; }
        public string ShortNameRus { get; set; }
        public string ShortNameEng { get; set; }
        public string GroupNameRus { get; set; }
        public string GroupNameEng { get; set; }
        public string Group { get; set; }
        public int? Order { get; set; }
        public string FullNameRus { get; set; }
        public string FullNameEng { get; set; }
        public int GroupId { get; set; }
        public string FieldUsage { get; set; }
    }

    public class ActionFieldValue
    {
        public string Value { get; set; }
        public string DescriptionRus { get; set; }
    }

    public class ActionFieldsResponse
    {
        public List<ActionField> Fields { get; set; }
    }

    public class ActionsFields : IFields
    {
        public string act_code { get; set; }
        public DateTime? Act_date { get; set; }
        public DateTime? Update_date { get; set; }
        public DateTime? Event_EffDate { get; set; }
    }

    public class KindGroupsFields : IFields
    {
        public string code { get; set; }
        public string name_rus { get; set; }
        public string name_eng { get; set; }
        public long? order_group { get; set; }
    }

    public class KindsFields : IFields
    {
        public string code { get; set; }
        public string name_rus { get; set; }
        public string name_eng { get; set; }
        public string group { get; set; }
        public long? order { get; set; }
    }
}
