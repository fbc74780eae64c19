namespace RennoTra.Commands
{
    /// <summary>
    /// A command whose data comes page by page through ListObjectUpdateOptions.PageFetcher; it is
    /// run synchronously and the pages are written by the pagers console.
    /// </summary>
    interface IPagingCommand : IEfirCommand
    {
    }
}
