/*
 * Adds an organization role to an issuer cache row.
 */
namespace RennoTra.Models
{
    public class EmitentsFieldsEx  : EmitentsCacheFieldsEx
    {
        public ListOrgRolesFieldsEx Role { get; set; }
    }
}
