/*
 * Column record that adds an array of role ids to BaseColumns.
 */
namespace RennoTra.Models
{
    public class OrgRoleGroup : BaseColumns
    {
        public long[] Roles { get; set; }
    }
}
