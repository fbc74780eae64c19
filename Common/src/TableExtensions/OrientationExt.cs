/*
 * Flips an Orientation: Horizontal becomes Vertical, and any other value becomes Horizontal.
 */
namespace Common.TableExtensions
{
    public static class OrientationExt
    {
        public static Orientation Opposite(this Orientation orientation) => orientation == Orientation.Horizontal
            ? Orientation.Vertical
            : Orientation.Horizontal;
    }
}
