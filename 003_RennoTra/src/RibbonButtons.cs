/*
 * Identifies ribbon buttons by number. RefreshAll is zero and so the default.
 */
namespace RennoTra
{
    public enum RibbonButtons
    {
        RefreshAll = 0,
        UpdateAddin = 1,
        RefreshCurrent = 2,
        RefreshCurrentInner = 3,
        UpdatesCenter = 4
    }
}
