/*
 * Column record that adds a YEAR_TYPE value of RsbuFieldsType to BaseColumns.
 */
namespace RennoTra.Models
{
    public class RsbuColumns : BaseColumns
    {
        public RsbuFieldsType YEAR_TYPE { get; set; }
    }
}
