/*
 * Parameters read by a liquidity calculation. Both position getters take an index that defaults to
 * 0, so it can be omitted.
 */
using System;

namespace RennoTra.EfirFunctions
{
    interface ILiquidityParams
    {
        DateTime? Date { get; set; }

        int LiqTerm { get; set; }

        decimal? GetPositionRub(int index = 0);

        decimal? GetPositionCnt(int index = 0);

        double Nu { get; set; }

        bool RecalculateDuration { get; set; }
    }
}
