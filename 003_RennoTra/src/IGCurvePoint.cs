/*
 * COM-visible extension of Providers.IGCurvePoint that declares two read-write decimal properties.
 */
using System.Runtime.InteropServices;

namespace RennoTra
{
    [Guid("9860a318-1a74-11ea-88a1-186024a4f1ba")]
    [ComVisible(true)]
    public interface IGCurvePoint : Providers.IGCurvePoint
    {
        decimal g { get; set; }
        decimal y { get; set; }
    }
}
