/*
 * Holds one liquidity request whose positions arrive as per-row arrays. The ILiquidityParams
 * accessors take a row index, so the code that computes row i reads the i-th rouble value and the
 * i-th count.
 */
using Common;
using System;
using System.Linq;

namespace RennoTra.EfirFunctions
{
    internal class LiqRatingParamsRequest : ExcelInvokeParams, ILiquidityParams
    {
        public string[] Ids { get; set; }
        public DateTime? Date { get; set; }
        public string[] Fields { get; set; }
        public RennoTra.Models.Language Lang { get; set; }
        public bool ShowTitleFields { get; set; }
        public int AutoCleanColumns { get; set; }
        public object PositionRub { get; set; }
        public object PositionCnt { get; set; }
        public double Nu { get; set; }
        public int LiqTerm { get; set; }
        public bool RecalculateDuration { get; set; }


        /// <summary>
        /// Returns the entry at index when HasAny holds for the array, and 0 otherwise. An index
        /// past the end of a non-empty array throws IndexOutOfRangeException.
        /// </summary>
        public decimal? GetPositionCnt(int index = 0) => PositionCntDec.HasAny() ? PositionCntDec[index] : 0;
        public decimal? GetPositionRub(int index = 0) => PositionRubDec.HasAny() ? PositionRubDec[index] : 0;

        public decimal?[] PositionRubDec { get; set; }
        public decimal?[] PositionCntDec { get; set; }
    }
}
