namespace RennoTra.Commands
{
    /// <summary>
    /// A command that shows a non-modal form. The form outlives the call, so such a command is
    /// resolved from the root container and not from a lifetime scope that ends with the call.
    /// </summary>
    interface IBaseNonmodalCommand : ICommandWithForm
    {
    }
}
