/*
 * Lists issuers of digital financial assets by calling the asset service directly and passing its
 * response to the universal form command's common options builder.
 */
using Common;
using DataHubAdapter;
using RennoTra.Models;
using System.Threading.Tasks;
using RennoTra.Common;
using RennoTra.Providers;

namespace RennoTra.Commands.SearchHandler
{
    /// <summary>
    /// СЦФА Список эмитенов ЦФА
    /// </summary>
    internal class DfaEmitents :
        BaseUniversalFormCommand<DfaEmitentsSettings, DfaEmitentsFieldsCmd>, ICommandWithForm
    {
        private readonly IDfaApi _dfaApi;

        public DfaEmitents(IDfaApi dfaApi, IUniversalFieldsProvider fieldsProvider) : base(fieldsProvider)
        {
            _dfaApi = dfaApi;
        }

        public override async Task<ListObjectUpdateOptions> GetUpdateOptionsAsync(DfaEmitentsSettings settings)
        {
            // Anything ValueOrThrow raises leaves this method unhandled, and no update options are
            // returned in that case.
            var data = await _dfaApi.EmitentsAsync().ValueOrThrow();
            return GetCommonOptions(data, settings);
        }
    }
}
