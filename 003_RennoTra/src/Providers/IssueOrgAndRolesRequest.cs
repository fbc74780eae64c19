/*
 * Holds the parsed arguments of an organisation-and-roles call and turns them into layout
 * decisions and a role list. The derived properties read Layout and the caption modes each time,
 * so they reflect the latest values without any refresh call. ParseRoles must run after Roles is
 * set. It sets AllRoles as a side effect, which is why that setter is private. Data gathers the
 * field, group and emitter lists that later stages share.
 */
using Common;
using Common.TableExtensions;
using RennoTra.Models;
using System;
using System.Collections.Generic;
using System.Linq;

namespace RennoTra.Providers
{
    public class IssueOrgAndRolesRequest : ExcelInvokeParams
    {
        public string Id { get; set; }

        public string[] Roles { get; set; }
        public bool IsGroupRoles { get; set; }

        public CaptionShowMode ShowRoleTitle { get; set; }

        public CaptionShowMode ShowRoleGroup { get; set; }


        public string[] OrgFields { get; set; }

        public bool IsGroupFields { get; set; }


        public CaptionShowMode ShowFieldTitle { get; set; }


        public CaptionShowMode ShowFieldGroup { get; set; }


        public Language Lang { get; set; }

        public bool ShowNotes { get; set; }


        public DataLayout Layout { get; set; }

        public bool AutoClean { get; set; }


        public string Filter { get; set; }


        /// <summary>
        /// Set only by ParseRoles, when a "*" or "#" role is present; stays false otherwise.
        /// </summary>
        public bool AllRoles { get; private set; }


        public ParsedRole[] ParsedRoles { get; set; }

        public IList<ListOrgRolesFieldsEx> ResolvedRoles { get; set; }

        public GeneralData Data { get; private set; } = new GeneralData();


        /// <summary>
        /// Roles are on the left for LeftTopCorner and VerticalLeft. Fields are on the left for
        /// LeftTopCorner and VerticalRight, so LeftTopCorner puts both on the left.
        /// </summary>
        public bool AreRolesOnLeft => Layout == DataLayout.LeftTopCorner || Layout == DataLayout.VerticalLeft;

        public bool AreFieldsOnLeft => Layout == DataLayout.LeftTopCorner || Layout == DataLayout.VerticalRight;

        /// <summary>
        /// True only when notes are on and all four caption modes are None.
        /// </summary>
        public bool FullCommentDataRow => ShowNotes &&
                                          ShowFieldTitle == CaptionShowMode.None &&
                                          ShowFieldGroup == CaptionShowMode.None &&
                                          ShowRoleTitle == CaptionShowMode.None &&
                                          ShowRoleGroup == CaptionShowMode.None;

        public bool ExistingRolesRequested { get; set; }

        /// <summary>
        /// Vertical and VerticalRight give a vertical general orientation. The table itself is
        /// vertical for LeftTopCorner and VerticalRight, so VerticalRight is the one layout that is
        /// vertical in both.
        /// </summary>
        public Orientation GeneralOrientation => Layout == DataLayout.Vertical ||
                                                 Layout == DataLayout.VerticalRight
            ? global::Common.TableExtensions.Orientation.Vertical
            : global::Common.TableExtensions.Orientation.Horizontal;

        public Orientation TableOrientation => Layout == DataLayout.LeftTopCorner ||
                                               Layout == DataLayout.VerticalRight
            ? global::Common.TableExtensions.Orientation.Vertical
            : global::Common.TableExtensions.Orientation.Horizontal;

        public class GeneralData
        {
            public IEnumerable<CompanyColumn> Fields { get; set; }
            public IList<IssueOrgAndRolesProvider.SelectedFieldGroups> FieldGroups { get; set; }

            public IEnumerable<CompanyColumnGroup> CompanyFieldGroups { get; set; }

            public IList<EmitentsFieldsEx> Emitents { get; set; }
        }

        /// <summary>
        /// Splits each entry on ';' and ',' and drops blank pieces, so {"a;b", "c"} yields three
        /// roles. If any role is a wildcard, the result is just the first wildcard role and the
        /// rest are discarded. With no usable roles it falls back to the emitter role with count 1.
        /// </summary>
        public ParsedRole[] ParseRoles()
        {
            var result = new List<ParsedRole>();
            if (Roles.HasAny())
            {
                result.AddRange(
                    Roles.SelectMany(r => r.Split(new char[] { ';', ',' }))
                        .Where(r => !string.IsNullOrWhiteSpace(r))
                        .Select(role => GetParsedRole(role)));

                if (result.Count > 0)
                {
                    var anyRoles = result.Where(r => r.Id == "*" || r.Id == "#").Take(1).ToArray();
                    if (anyRoles.Length > 0)
                    {
                        AllRoles = true;
                        return anyRoles;
                    }
                }
            }

            if (!result.Any())
            {
                result.Add(new ParsedRole { Id = IssueOrgAndRolesProvider.EmitentRole, Count = 1 });
            }

            return result.ToArray();
        }

        /// <summary>
        /// Reads "id.count". "bank.3" gives Id "bank" and Count 3, and "bank" gives Count 1.
        /// "bank.x" gives Count 0 because the failed parse leaves zero. "a.2.5" ignores everything
        /// after the second part.
        /// </summary>
        private static ParsedRole GetParsedRole(string role)
        {
            var split = role.Split(new[] { '.' });
            if (split.Length <= 1)
            {
                return new ParsedRole
                {
                    Id = role,
                    Count = 1
                };
            }

            var id = split[0];
            int.TryParse(split[1], out var qnt);

            return new ParsedRole
            {
                Id = id,
                Count = qnt
            };
        }

        /// <summary>
        /// Compares the column's group code with the group's code, ignoring case under invariant
        /// culture.
        /// </summary>
        public bool AreEqualCodes(CompanyColumn cc, CompanyColumnGroup ccg)
        {
            return cc.GroupCode.Equals(ccg.Code, StringComparison.InvariantCultureIgnoreCase);
        }
    }
    /// <summary>
    /// One requested role and how many of it are wanted.
    /// </summary>
    public class ParsedRole
    {
        public string Id { get; set; }
        public int Count { get; set; }
    }
}
