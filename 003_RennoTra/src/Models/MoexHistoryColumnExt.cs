/*
 * Keeps only the columns whose engine and market both match the given values through
 * EqualsInvariant.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace RennoTra.Models
{
    public static class MoexHistoryColumnExt
    {
        public static IEnumerable<MoexHistoryColumn> GetEngineMarketFields(this IEnumerable<MoexHistoryColumn> fields, string engine, string market)
        {
            return fields.Where(f => f.Engine.EqualsInvariant(engine) && (f.Market.EqualsInvariant(market)));
        }
    }
}
