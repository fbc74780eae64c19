namespace RennoTra.Helpers
{
    /// <summary>
    /// Names the ways a formula call can be triggered.
    /// </summary>
    internal enum CallType
    {
        Created,
        Edited,
        Updated,
        UpdatedAll
    }
}
