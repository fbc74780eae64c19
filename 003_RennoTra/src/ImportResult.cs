/*
 * Outcome of an import: success, error, or no data. Success is zero, so it is the default.
 */
namespace RennoTra
{
    internal enum ImportResult
    {
        Success = 0,
        Error = 1,
        NoData = 2
    }
}
