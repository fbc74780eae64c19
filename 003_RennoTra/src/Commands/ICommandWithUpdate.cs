namespace RennoTra.Commands
{
    /// <summary>
    /// A command that writes its result into the worksheet after its form, if any, was shown; a
    /// command without it stops once the form is closed.
    /// </summary>
    interface ICommandWithUpdate : IEfirCommand
    {
    }
}
