namespace RennoTra.Commands
{
    /// <summary>
    /// Root of every ribbon command: the container registers, and the menus and the ribbon
    /// dictionary find, the classes that implement it. What a command can do is told by the
    /// interfaces derived from it.
    /// </summary>
    interface IEfirCommand
    {
    }
}
