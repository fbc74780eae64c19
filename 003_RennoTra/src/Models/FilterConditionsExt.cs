/*
 * A filter condition needs a comparison value unless it is IsNull or NotNull, which test presence
 * alone.
 */
namespace RennoTra.Models
{
    public static class FilterConditionsExt
    {
        public static bool RequiresValue(this FilterConditions condition)
        {
            return (condition != FilterConditions.IsNull) && (condition != FilterConditions.NotNull);
        }
    }
}
