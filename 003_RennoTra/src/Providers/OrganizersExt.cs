/*
 * Extension helpers for IOrganizersBy rows. UpdateJoins fills names, ISIN, INN, role name and
 * guarantee text from three caches. FilterByRoles keeps chosen role ids, and FilterByCoverType
 * keeps rows by guarantee text. The cover filter reads GuaranteeAmount, which UpdateJoins sets, so
 * joins come first when rows lack it.
 */
using Common;
using DataHubAdapter;
using Efir.DataHub.Models.Models.Info;
using RennoTra.Caches;
using RennoTra.Models;
using System;
using System.Collections.Generic;
using System.Linq;

namespace RennoTra.Providers
{
    internal static class OrganizersExt
    {
        /// <summary>
        /// Only rows with these role ids face the cover and offer checks; nullable to match
        /// id_org_role directly.
        /// </summary>
        private static readonly HashSet<long?> _coveredRolesIds = new()
        {
            8,
            21,
            57,
            64,
        };

        public static IEnumerable<T> FilterByCoverType<T>(this IEnumerable<T> data, CoverType coverType, HashSet<long> haveOffers) where T : IOrganizersBy
        {
            if (coverType == CoverType.Full)
            {
                // Because && binds tighter than ||, a row is kept if it has full cover and passes
                // HasOffer, or if its role is outside the covered set; a covered-role row without
                // full cover is dropped.
                return data.Where(v => v.IsFullCover() && v.HasOffer(haveOffers) || !_coveredRolesIds.Contains(v.id_org_role)).ToList();
            }
            else if (coverType == CoverType.Nominal)
            {
                return data.Where(v => v.IsNominalCover() && v.HasOffer(haveOffers) || !_coveredRolesIds.Contains(v.id_org_role)).ToList();
            }
            else if (coverType == CoverType.Any)
            {
                return data.Where(v => v.GuaranteeAmount.Is() && v.HasOffer(haveOffers) || !_coveredRolesIds.Contains(v.id_org_role)).ToList();
            }
            else
            {
                // Other cover types return the input as given, unfiltered and not copied into a
                // list.
                return data;
            }
        }

        private static bool IsFullCover<T>(this T item) where T : IOrganizersBy => item.GuaranteeAmount.EqualsInvariant("Полное обеспечение");
        /// <summary>
        /// Full cover also counts as nominal cover.
        /// </summary>
        private static bool IsNominalCover<T>(this T item) where T : IOrganizersBy => item.IsFullCover() || item.GuaranteeAmount.EqualsInvariant("Обеспечение номинала");
        private static bool HasOffer<T>(this T item, HashSet<long> haveOffers) where T : IOrganizersBy
        {
            // Rows that are not offerors pass; an offeror passes only when its fintool id is in
            // haveOffers, and one with no fintool id fails.
            if (item.IsOfferor())
            {
                if (item.fintoolid.HasValue)
                    return haveOffers.Contains(item.fintoolid.Value);
                else
                    return false;
            }
            else
            {
                return true;
            }
        }
        public static bool IsOfferor<T>(this T item) where T : IOrganizersBy => item.id_org_role == 64;

        public static IEnumerable<T> FilterByRoles<T>(this IEnumerable<T> data, HashSet<long> roleIds)
            where T : IOrganizersBy
        {
            if (!roleIds.HasAny())
                return data;

            // Once a filter is given, rows with a null role id are dropped.
            var filtered = data.Where(v => v.id_org_role != null && roleIds.Contains(v.id_org_role.Value)).ToList();
            return filtered;
        }

        public static IEnumerable<T> UpdateJoins<T>(this IEnumerable<T> data, IFinToolCache finToolCache, ICompaniesCache companiesCache, VeryLightCache<ListOrgRolesFields> rolesCache)
            where T : IOrganizersBy
        {
            // Each cache is queried once with the distinct ids across all rows, then keyed by
            // primary id for per-row lookup.
            var foundInstr = finToolCache.FindItems(data.Distinct(v => TypedId.FintoolId(v.fintoolid)))
                .Item1.ToPrimaryIdDictionary();

            var foundComp = companiesCache.FindItems(data.Distinct(v => TypedId.FininstId(v.fininstid)))
                .Item1.ToPrimaryIdDictionary();

            var foundRoles = rolesCache.FindItems(data.Distinct(v => new TypedId(v.id_org_role)))
                .Item1.Untyped();

            return data.ForEach(v =>
                {
                    var roleName = foundRoles.GetValueOrDefault(new TypedId(v.id_org_role))?.shortname_rus;
                    // RoleName is always overwritten, with null when the role is not found, while
                    // instrument and company fields stay unchanged without a match.
                    v.RoleName = roleName;

                    if (foundInstr.TryGetValue(v.fintoolid, out var instr))
                    {
                        v.FintoolName = instr.Item2.GetPrimaryName();
                        v.ISIN = instr.Item2.isincode;
                        v.GuaranteeAmount = instr.Item2.guaranteeamount;
                    }

                    if (foundComp.TryGetValue(v.fininstid, out var comp))
                    {
                        v.OrgName = comp.Item2.GetPrimaryName();
                        v.INN = comp.Item2.inn;
                    }
                });
        }
    }
}
