/*
 * Builds the calendar-field dictionary for one instrument kind. The two concrete classes only pick
 * FintoolType.Bond or FintoolType.Share and pass it with the provider to the shared base. The base
 * lets BaseFieldsCommand prepare the update options from the settings, then replaces their Data
 * with the TimeTableFieldsColumns entries whose IsCorrectField accepts that instrument kind.
 */
using System.Linq;
using System.Threading.Tasks;
using RennoTra.Models;
using RennoTra.Providers;
using FintoolType = RennoTra.Models.FintoolType;

namespace RennoTra.Commands.DictionariesHandler
{
    class BondCalendarFieldsDictionary : BaseCalendarFieldsDictionary
    {
        public BondCalendarFieldsDictionary(IUniversalFieldsProvider provider) : base(provider, FintoolType.Bond)
        {
        }
    }
    class ShareCalendarFieldsDictionary : BaseCalendarFieldsDictionary
    {
        public ShareCalendarFieldsDictionary(IUniversalFieldsProvider provider) : base(provider, FintoolType.Share)
        {
        }
    }

    abstract class BaseCalendarFieldsDictionary : BaseFieldsCommand<TimeTableFieldsColumns>
    {
        private readonly IUniversalFieldsProvider _provider;
        private readonly FintoolType _fintoolType;
        public BaseCalendarFieldsDictionary(IUniversalFieldsProvider provider, FintoolType fintoolType) : base(provider)
        {
            _provider = provider;
            _fintoolType = fintoolType;
        }

        public override async Task<ListObjectUpdateOptions> GetUpdateOptionsAsync(GenericColumnSettings settings)
        {
            var options = await base.GetUpdateOptionsAsync(settings);

            // Runs after the base call, so this filtered array overwrites whatever Data the base
            // put into the options.
            options.Data = _provider.GetCastedFields<TimeTableFieldsColumns>()
                .Where(v => v.IsCorrectField(_fintoolType))
                .ToArray();

            return options;
            
        }
    }
}
