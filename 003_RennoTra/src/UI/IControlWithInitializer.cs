/*
 * Contract for controls that expose a settable IControlInitializer through Initializer.
 */
using RennoTra.Models;

namespace RennoTra.UI
{
    interface IControlWithInitializer
    {
        IControlInitializer Initializer { get; set; }
    }
}
