/*
 * Model that exposes the SQLite row identifier as a settable long.
 */
namespace RennoTra.Models
{
    public interface IBaseSqliteModel
    {
        long ROWID { get; set; }
    }
}
