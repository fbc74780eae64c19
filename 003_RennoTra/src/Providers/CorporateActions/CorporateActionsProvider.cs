/*
 * Loads corporate-action metadata from the corporate action API: the fields that can be requested
 * and the catalogue of action kinds sorted into kind groups. Each response goes through
 * ValueOrNull or Unsuccessful with the logger and the method name, and the method returns null
 * when that check rejects the response. Groups are built before kinds are read, because each kind
 * is attached to an existing group by its code.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DataHubAdapter;
using Efir.DataHub.Models.Models.CorporateAction;
using RennoTra.Log;
using RennoTra.Models;
using System;
using Efir.DataHub.Models.Requests.V2.CorporateAction;

namespace RennoTra.Providers.CorporateActions
{
    public class CorporateActionsProvider : ICorporateActionsProvider
    {
        private readonly IAddInLogger _logger;
        private readonly IEfirMapper _mapper;
        private readonly ICorporateActionApi _api;

        public CorporateActionsProvider(ICorporateActionApi api, IEfirMapper mapper, IAddInLogger logger)
        {
            _api = api;
            _logger = logger;
            _mapper = mapper;
        }

        public async Task<IEnumerable<ActionField>> GetActionFieldsAsync()
        {
            var response = await _api.FieldsAsync(new FieldsRequest { withValues = true, withDetails = true }).ValueOrNull(_logger, nameof(GetActionFieldsAsync));

            if (response == null) return null;

            // CorporateActionType is appended when the API omits it. It goes into the response's
            // own list, so the returned collection includes it.
            if (response.Fields.Any(v => "CorporateActionType".EqualsInvariant(v.Name)) is false)
            {
                response.Fields.Add(new ActionField() { Name = "CorporateActionType", ShortNameRus = "Тип КД", FullNameRus = "Тип корпоративного действия", ShortNameEng = "CA type", FullNameEng = "Corporate Action Type", GroupNameRus = "Корпоративное Действие", GroupNameEng = "Corporate Action", Group = "CACT", GroupId = 1 });
            }
            return response.Fields;
        }

        public async Task<CAKindCollection> GetActionKindsAsync()
        {
            var groups = await _api.KindGroupsAsync();

            // A failure in either request returns null, never a collection with only groups.
            if (groups.Unsuccessful(_logger, nameof(GetActionKindsAsync))) return null;

            var kinds = await _api.KindsAsync();

            if (kinds.Unsuccessful(_logger, nameof(GetActionKindsAsync))) return null;

            var caKinds = new CAKindCollection();

            groups.Value.Select(row => _mapper.Map<CAKindGroup>(row))
                .ForEach(group => caKinds.Add(group));

            // A kind whose Group code matches no loaded group is dropped by the null-conditional,
            // with no error.
            kinds.Value.Select(row => _mapper.Map<CAKind>(row))
                .ForEach(kind => caKinds.GetCAGroupByCode(kind.Group)?.Kinds.Add(kind));

            return caKinds;
        }
    }
}
