/*
 * Treats a ShowHeader as hidden only when it equals ShowHeader.None.
 */
namespace Common.TableExtensions
{
    public static class ShowHeaderExtentions
    {
        public static bool IsHidden(this ShowHeader showHeader) => showHeader == ShowHeader.None;
    }
}
