/*
 * Pairs an ISIN with a set of nullable position dates; the constructor leaves IsCustom unset, so
 * it starts false.
 */
using System;
using System.Collections.Generic;

namespace RennoTra.Providers
{
    public class RiskInstrument
    {
        public string Isin { get; set; }

        public HashSet<DateTime?> PositionDates { get; set; }

        public bool IsCustom { get; set; }

        public RiskInstrument(string isin, HashSet<DateTime?> positionDates)
        {
            Isin = isin;
            PositionDates = positionDates;
        }
    }
}
