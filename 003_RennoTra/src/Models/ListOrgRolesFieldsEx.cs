/*
 * Extends an organization role with a count, a group and a list of organizers. It builds captions
 * and multi-line descriptions from the role's code and names for a chosen language.
 */
using Efir.DataHub.Models.Models.Info;
using System.Collections.Generic;

namespace RennoTra.Models
{
    public class ListOrgRolesFieldsEx : ListOrgRolesFields
    {
        public int Count { get; set; }

        public OrgRoleGroup Group { get; set; }

        public IList<OrganizersFieldsEx> Organizers { get; set; }

        public string GetTitle(CaptionShowMode showGroup, Language lang)
        {
            // Each mode falls back to "id {id}" when the chosen name is null. For example, Short
            // with Ru, a null shortname_rus and id 7 gives "id 7". Any other mode gives an empty
            // string.
            switch (showGroup)
            {
                case CaptionShowMode.Code:
                    return code ?? $"id {id}";

                case CaptionShowMode.Short:
                    return (lang == Language.Ru ? shortname_rus : shortname_eng) ?? $"id {id}";

                case CaptionShowMode.Full:
                    return (lang == Language.Ru ? fullname_rus : fullname_eng) ?? $"id {id}";

                default:
                    return string.Empty;
            }
        }

        public string GetDescription(Language lang)
        {
            // Lines are joined with "\n". The Ru branch uses the short names and the other branch
            // uses the full names. A null name adds an empty line.
            return lang == Language.Ru 
                ? code + "\n" + shortname_rus + "\n" + shortname_eng
                : code + "\n" + fullname_rus + "\n" + fullname_eng;
        }
    }
}
