namespace RennoTra.Helpers
{
    /// <summary>
    /// Names the ways a formula call can be triggered.
    /// </summary>
    public enum CallType
    {
        Created,
        Edited,
        Updated,
        UpdatedAll,
        // How a command or function was started, as the usage telemetry records it.
        RibbonNew,
        RibbonEdit,
        Refresh,
        MENU,
        HOTKEYS,
        Other
    }
}
