/*
 * Derivative categories with explicit codes 0 to 7 and Unknown at -1, so default(DerivativeType)
 * is IndexShareFuture, not Unknown.
 */
namespace RennoTra.Models.Derivatives
{
    #region public enum DerivativeType
    public enum DerivativeType
    {
        Unknown = -1,
        IndexShareFuture = 0,
        BondBasketFuture = 1,
        PreciousMetalFuture = 2,
        CurrencyPairFuture = 3,
        RateFuture = 4,
        CommodityFuture = 5,
        MetalsFuture = 6,
        Swap = 7,
    }
    #endregion

}
