namespace RennoTra.Commands.ExchangeResultsHandler
{
    /// <summary>
    /// Groups of snapshot fields of the fields provider (IFieldsProvider.GetSnapshotFieldsInGroup).
    /// </summary>
    internal static class Groups
    {
        /// <summary>
        /// Fields of the multi-instrument history.
        /// </summary>
        public const int Multihistory = 0;
    }
}
