/*
 * Models corporate-action kind groups, each with a code, Russian and English names, an order and
 * its list of kinds, together with a flat mapping from an OKSM country code to a union code and
 * name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Efir.DataHub.Models.Models;

#nullable enable

namespace RennoTra.Models;

public class CAKindCollection : List<CAKindGroup>
{
    /// <summary>
    /// Compares each group's Code ignoring case under the invariant culture and returns the first
    /// match, or null when no group matches.
    /// </summary>
    public CAKindGroup? GetCAGroupByCode(string code)
    {
        return this.FirstOrDefault(group => group.Code.Equals(code, StringComparison.InvariantCultureIgnoreCase));
    }

    /// <summary>
    /// Flattens the kinds of every group and sorts them by Order alone, so group order is ignored.
    /// The sort is stable and puts a null Order first: orders 2, null, 1 come out as null, 1, 2.
    /// </summary>
    public string[] GetOrderedCAKindCodes()
    {
        return this.SelectMany(group => group.Kinds)
            .OrderBy(kind => kind.Order)
            .Select(kind => kind.Code)
            .ToArray();
    }
}

public class CAKindGroup
{
    public string Code { get; set; }

    public string NameRus { get; set; }

    public string NameEng { get; set; }

    public long? Order { get; set; }

    public List<CAKind> Kinds { get; set; } = new();
}

public class CAKind : IFields
{
    public string Code { get; set; }

    public string NameRus { get; set; }

    public string NameEng { get; set; }

    public long? Order { get; set; }

    public string Group { get; set; }
}

public class CountriesUnion
{
    public string OksmCode { get; set; }
    public string UnionCode { get; set; }
    public string Union { get; set; }
}
