/*
 * A point holding two settable decimals, g and y, which IGCurveProvider.GetValues can construct.
 */
namespace RennoTra.Providers
{
    public interface IGCurvePoint
    {
        decimal g { get; set; }
        decimal y { get; set; }
    }
}
