/*
 * Pairs a stored value of any type with a version string.
 */
namespace RennoTra.Providers
{
	internal class StorageItem<T>
	{
		public string Version { get; set; }
		public T Data { get; set; }
	}
}
