/*
 * Builds a header table of bond date option fields in Russian or English. Each API row is wrapped
 * in BondDateFieldEx with its position as its order, and it is shown through whichever header
 * interface matches the language.
 */
using System;
using System.Threading.Tasks;
using Efir.DataHub.Models.Models.Bond;
using System.Linq;
using Common.TableExtensions;
using DataHubAdapter;

namespace RennoTra.Providers
{
    /// <summary>
    /// Explicit interface members pass the base class names and groups through, so one object can
    /// serve either language view.
    /// </summary>
    class BondDateFieldEx : BondDateField, IRusHeader, IEngHeader
    {
        public BondDateFieldEx(DateOptionsFieldsFields row, int order) : base(row, order)
        {
        }

        string IRusHeader.Group => Group;
        string IRusHeader.NameRus => NameRus;
        string IRusHeader.FullNameRus => FullNameRus;

        string IEngHeader.Group => Group;
        string IEngHeader.NameEng => NameEng;
        string IEngHeader.FullNameEng => FullNameEng;
    }

    public class BondDateFieldsProvider : IBondDateFieldsProvider
    {
        public const string LANG_RUS = "RUS";
        public const string LANG_ENG = "ENG";

        private readonly IBondApi _bondApi;
        public BondDateFieldsProvider(IBondApi bondApi)
        {
            _bondApi = bondApi;
        }

        public async Task<ITableDefinition> GetTableAsync(string language)
        {
            var response = await _bondApi.DateOptionsFieldsAsync();
            // On a failed response data stays null, and the table is still built, from a null
            // source.
            var data = response.Success ? response.Value.Select((row, index) => new BondDateFieldEx(row, index)) : null;
            // Only a language equal to RUS, as checked by EqualsInvariant, gives Russian headers.
            // Any other value, including null, gives English.
            return language.EqualsInvariant(LANG_RUS) ? TableDefinition<IRusHeader>() : TableDefinition<IEngHeader>();

            ITableDefinition TableDefinition<T>() where T : Efir.DataHub.Models.Models.IFields =>
                new TableDefinition<T>(data?.Cast<T>())
                {
                    ShowHeader = ShowHeader.OnlyOnce,
                    CaptionsUsage = global::Common.DataUsage.Mix
                };
        }
    }
}
