/*
 * Adds settings to IEfirCommand: a settings object is turned asynchronously into table update
 * options.
 */
using RennoTra.Providers;
using System.Threading.Tasks;

namespace RennoTra.Commands
{
    interface ICommandWithSettings : IEfirCommand
    {
        Task<ListObjectUpdateOptions> GetUpdateOptionsAsync(object settings);

        object GetNewSettings();
    }
}
