/*
 * Adds the IExcelRow and IFields interfaces to LiquidityAdjustmentResponse without adding any
 * members.
 */
using Common;
using Efir.DataHub.Models.Models;
using Efir.DataHub.Models.Models.Risk;
namespace RennoTra.Providers
{
    public class LiquidityAdjustmentResponseExt: LiquidityAdjustmentResponse, global::Common.RowExtensions.IExcelRow, IFields
    {
    }
}
