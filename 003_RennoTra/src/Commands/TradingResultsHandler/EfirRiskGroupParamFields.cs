/*
 * Builds the risk group parameter dictionary from the parameter list returned by the risk API. For
 * each code already present in the resource-based data, the resource entry is kept instead of the
 * one built from the API. Fields and captions come from the attributes of
 * IEfirRiskGroupParamFields, in the same order. Resource rows whose code the API does not return
 * are left out.
 */
using RennoTra.Models;
using RennoTra.Providers;
using DataHubAdapter;
using System.Threading.Tasks;
using System.Linq;
using Common;
using System;
using Common.TableExtensions;

namespace RennoTra.Commands.TradingResultsHandler
{
    class EfirRiskGroupParamFields : BaseResourceDictionary, IListUpdateCommand
    {
        private readonly IRiskApi _riskApi;

        public EfirRiskGroupParamFields(IResourceFieldsProvider resourceFieldsProvider, IRiskApi riskApi) 
            : base(resourceFieldsProvider)
        {
            _riskApi = riskApi;
        }

        public async Task<ListObjectUpdateOptions> GetUpdateOptionsAsync()
        {
            var fieldNameToCaptionMap = ExcelTableReader.GetNameToCaptionMap(typeof(IEfirRiskGroupParamFields));
            string[] fields = fieldNameToCaptionMap
            .Select(v => v.Key)
            .ToArray();

            string[] captions = fieldNameToCaptionMap
            .Select(v => v.Value.Name)
            .ToArray();

            var options = GetCommonOptions<Providers.EfirRiskGroupParamFields>(captions, fields);
            options.FinalAction = v =>
            {
                v.Range.WrapText = false;
            };

            // Keyed by Code so that each API parameter can be matched to a resource row.
            var existingParams = options.Data.Cast<Providers.EfirRiskGroupParamFields>().ToDictionaryInvariant(key => key.Code);

            var riskParamsResponse = _riskApi.RiskGroupParamsListAsync();
            var riskParams = (await riskParamsResponse.ValueOrThrow()).Select(v => new Providers.EfirRiskGroupParamFields
            {
                Code = v.param_name,
                NameRus = v.description?.ToString()
            });

            // Output order follows the API list; for example, API codes A and B with only B in
            // resources give the API-built row for A and the resource row for B.
            options.Data = riskParams
                .Select(p => !existingParams.ContainsKey(p.Code) ? p : existingParams[p.Code])
                .ToArray();

            return options;
        }
    }
}
