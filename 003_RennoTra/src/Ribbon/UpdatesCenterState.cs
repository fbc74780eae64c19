/*
 * Update centre states coded 0 to 3, with UCS_Idle as the default zero.
 */
namespace RennoTra.Ribbon
{
    public enum UpdatesCenterState
    {
        UCS_Idle = 0,
        UCS_DownloadingAddin = 1,
        UCS_DownloadingTemplates = 2,
        UCS_Updated = 3
    }
}
