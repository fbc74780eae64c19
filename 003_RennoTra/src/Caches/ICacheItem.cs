/*
 * Minimal entity contract for typed caches: numeric id, name and description.
 */
namespace RennoTra.Caches
{
    public interface ICacheItem
    {
        long GetPrimaryId();
        string GetPrimaryName();
        string GetDescription();
    }
}
