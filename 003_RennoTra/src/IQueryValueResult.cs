/*
 * COM-visible pair holding an int dialog result and an object Value.
 */
using System.Runtime.InteropServices;

namespace RennoTra
{
    [ComVisible(true)]
    [Guid("F16A5496-73E6-435E-8851-4F5BF60C0CDF")]
    public interface IQueryValueResult
    {
        int DialogResult { get; set; }
        object Value { get; set; }
    }
}
