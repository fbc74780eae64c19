/*
 * Typed accessors for the bitmaps in the RS resource set. One ResourceManager is created on first
 * use and shared by all properties. Each property looks up the resource named like itself through
 * nameof, so renaming a property changes which resource it reads.
 */
using System.Drawing;
using System.Resources;

namespace RennoTra.UI
{
    /// <summary>
    /// Картинки элементов управления (RS.resx).
    /// </summary>
    internal class RS
    {
        private static ResourceManager resourceMan;

        internal static ResourceManager ResourceManager
            => resourceMan ??= new ResourceManager("RennoTra.UI.RS", typeof(RS).Assembly);

        /// <summary>
        /// A resource that GetObject cannot find yields null here.
        /// </summary>
        internal static Bitmap CheckAll => (Bitmap)ResourceManager.GetObject(nameof(CheckAll));

        internal static Bitmap UncheckAll => (Bitmap)ResourceManager.GetObject(nameof(UncheckAll));

        internal static Bitmap Invert => (Bitmap)ResourceManager.GetObject(nameof(Invert));

        internal static Bitmap ExpandArrow => (Bitmap)ResourceManager.GetObject(nameof(ExpandArrow));

        internal static Bitmap HideArrow => (Bitmap)ResourceManager.GetObject(nameof(HideArrow));

        internal static Bitmap Subscription_Full => (Bitmap)ResourceManager.GetObject(nameof(Subscription_Full));

        internal static Bitmap Subscription_None => (Bitmap)ResourceManager.GetObject(nameof(Subscription_None));

        internal static Bitmap Subscription_NotNeeded => (Bitmap)ResourceManager.GetObject(nameof(Subscription_NotNeeded));

        internal static Bitmap Subscription_Partial => (Bitmap)ResourceManager.GetObject(nameof(Subscription_Partial));

        internal static Bitmap refresh => (Bitmap)ResourceManager.GetObject(nameof(refresh));

        internal static Bitmap paste => (Bitmap)ResourceManager.GetObject(nameof(paste));

        internal static Bitmap delete => (Bitmap)ResourceManager.GetObject(nameof(delete));
    }
}
