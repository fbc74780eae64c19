/*
 * Adds no members to GenericColumnDefinition; it only gives org role fields their own type.
 */
namespace RennoTra.Models
{
    public class OrgRolesField : GenericColumnDefinition
    {
    }
}
