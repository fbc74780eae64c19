/*
 * Adds no members to BaseColumns; it only names a separate column type.
 */
namespace RennoTra.Models
{
    public class RatingAggRoleForSecurityFields : BaseColumns
    {
    }
}
