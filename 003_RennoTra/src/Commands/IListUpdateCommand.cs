/*
 * An update command whose update options come from an asynchronous call that takes no arguments.
 */
using System.Threading.Tasks;

namespace RennoTra.Commands
{
    interface IListUpdateCommand : ICommandWithUpdate
    {
        Task<ListObjectUpdateOptions> GetUpdateOptionsAsync();
    }
}
