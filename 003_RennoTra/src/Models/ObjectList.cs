/*
 * A named, typed object list stored in SQLite and indexed by both name and type.
 */
using RennoTra.Caches;
using RennoTra.LocalStorage;

namespace RennoTra.Models
{
	[Index(nameof(ListName))]
	[Index(nameof(ListType))]
	public class ObjectList : BaseSqliteModel, ICustomList
	{
		public string ListName { get; set; }
		/// <summary>
		/// The cache kind that tells which object type the list holds.
		/// </summary>
		public CacheType ListType { get; set; }
    }
}
