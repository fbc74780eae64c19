/*
 * Selects what an update check covers: the add-in, the templates, or both. Both is zero, so it is
 * the default value.
 */
namespace RennoTra.Commands.UpdatesCenter
{
    internal enum CheckUpdate
    {
        Both = 0,
        Addin = 1,
        Templates = 2
    }
}
