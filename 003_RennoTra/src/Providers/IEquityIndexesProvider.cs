/*
 * Looks up index records synchronously, either one by TypedId or several at once into a dictionary
 * keyed by TypedId.
 */
using System;
using System.Collections.Generic;
using Efir.DataHub.Models.Models.Indicator;

namespace RennoTra.Providers
{
    public interface IEquityIndexesProvider
    {
        ListFields GetIndex(TypedId code);
        Dictionary<TypedId, ListFields> SelectItemsDictionary(IEnumerable<TypedId> ids);
    }
}
