/*
 * Gives a type a settable Orientation from Common.TableExtensions.
 */
using Common.TableExtensions;

namespace RennoTra.EfirFunctions
{
    interface IOriented
    {
        Orientation Orientation { get; set; }
    }
}
