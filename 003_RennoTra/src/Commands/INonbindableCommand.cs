namespace RennoTra.Commands
{
    /// <summary>
    /// A command that keeps no binding on the worksheet, so it is never refreshed with the sheet
    /// and never asks what to do with a sheet that already holds values.
    /// </summary>
    interface INonbindableCommand : IEfirCommand
    {
    }
}
