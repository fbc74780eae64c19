/*
 * An update command that applies its own update to a bound table using the given options.
 */
using NetOffice.ExcelApi;

namespace RennoTra.Commands
{
    interface ICustomUpdateCommand : ICommandWithUpdate
    {
        void CustomUpdate(ListObjectBinding binding, ListObjectUpdateOptions options);
    }
}
