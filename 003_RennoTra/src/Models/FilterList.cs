/*
 * A named object list that also carries a Predefined flag.
 */
using RennoTra.LocalStorage;

namespace RennoTra.Models
{
	[Index(nameof(ListName))]
	[Index(nameof(ListType))]
	public class FilterList:ObjectList
	{
		public bool Predefined { get; set; }
    }
}
