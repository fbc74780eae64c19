/*
 * One entry of an object list, indexed by the list's ROWID for lookup.
 */
using RennoTra.LocalStorage;

namespace RennoTra.Models
{
	[Index(nameof(ObjectList_ROWID))]
	public class ObjectListItem
	{
		public long ObjectList_ROWID { get; set; }
		public string ItemId { get; set; }
		/// <summary>
		/// Stored as text, together with the item's type name.
		/// </summary>
		public string ItemType { get; set; }
	}
}
