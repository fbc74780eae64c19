/*
 * Base for SQLite-stored models, giving each row its ROWID key.
 */
namespace RennoTra.Models
{
	public abstract class BaseSqliteModel: IBaseSqliteModel
	{
		public long ROWID { get; set; }
	}
}
