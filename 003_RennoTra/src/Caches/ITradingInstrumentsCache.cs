/*
 * Trading instrument cache that also resolves instrument codes into numeric ids and string ids,
 * with optional trade site codes. Alongside those it returns the matched entities per code and an
 * error per failed code.
 */
using RennoTra.Models;
using System;
using System.Collections.Generic;
using System.Linq;

namespace RennoTra.Caches
{
    public interface ITradingInstrumentsCache : ITypedCache<InstrumentsFieldsEx>
    {
        (long[] issIds, string[] oid, (ILookup<TypedId, InstrumentsFieldsEx> entity, IDictionary<TypedId, FindResult> errors))
            GetIssIdsAndOtherIds(TypedId[] instrumentTypedIds);
        (long[] issIds, (string, string)[] oidsAndTradeSiteCodes, (ILookup<TypedId, InstrumentsFieldsEx> entity, IDictionary<TypedId, FindResult> errors))
            GetIssIdsAndOtherIdsWithTradeSites(TypedId[] instrumentTypedIds, string[] tradeSites);
    }
}
