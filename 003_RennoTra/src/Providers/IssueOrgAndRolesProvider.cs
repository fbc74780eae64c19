/*
 * Looks up which organizations hold which roles on an instrument and lays them out as one table
 * per organization-role row. The constructor loads the role registry once from the info API,
 * attaches each role's group and drops roles of the "Dfa" group. TryCreateRequest validates the
 * requested company fields and resolves the requested roles. GetTable then builds a filter,
 * fetches the organizers, attaches cached company data to each one, binds organizers to the
 * resolved roles and passes them to GetLayout. The request object carries the state between these
 * steps (ParsedRoles, ResolvedRoles, Warnings, Data), so TryCreateRequest must run before
 * GetTable.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Autofac.Features.AttributeFilters;
using Common;
using Common.TableExtensions;
using DataHubAdapter;
using Efir.DataHub.Models.Requests.V2.Info;
using RennoTra.Caches;
using RennoTra.Models;
using RennoTra.SystemEx;

namespace RennoTra.Providers
{
    public class IssueOrgAndRolesProvider : IIssueOrgAndRolesProvider
    {
        private readonly IResourceFieldsProvider _resourceFieldsProvider;
        private readonly IInfoApi _infoApi;
        private readonly IFinToolCache _finToolCache;

        internal const string EmitentRole = "47";

        /// <summary>
        /// Role registry built in the constructor and then shared. ResolveRoles hands out these
        /// same instances for "*" and for group codes, and clones them only for individually named
        /// roles.
        /// </summary>
        private readonly IEnumerable<ListOrgRolesFieldsEx> _orgRoles;
        private readonly IEnumerable<OrgRoleGroup> _orgRoleGroups;
        private readonly IEnumerable<CompanyColumn> _companyFields;
        private readonly IEnumerable<CompanyColumnGroup> _companyFieldGroups;
        private readonly IEfirMapper _mapper;
        private readonly ICompaniesCache _companiesCache;

        public IssueOrgAndRolesProvider(
            IResourceFieldsProvider resourceFieldsProvider,
            IInfoApi infoApi,
            IFinToolCache finToolCache,
            IEfirMapper mapper,
            ICompaniesCache companiesCache )
        {
            this._resourceFieldsProvider = resourceFieldsProvider;
            this._infoApi = infoApi;
            this._finToolCache = finToolCache;
            this._mapper = mapper;
            this._companiesCache = companiesCache;

            // Column groups and their flattened columns are read once here; GetLayout matches
            // requested field codes against them.
            this._companyFieldGroups = _resourceFieldsProvider.GetFields<CompanyColumnGroup>();
            this._companyFields = _companyFieldGroups.GetColumns();

            _orgRoleGroups = _resourceFieldsProvider.GetFields<OrgRoleGroup>();
            // Blocks on the async call, because a constructor cannot await. If the call fails, the
            // registry stays empty, so "*" then resolves to no roles.
            var orgRolesResult = Task.Run( async () =>
                                                            {
                                                                return await _infoApi.ListOrgRolesAsync();
                                                            }).Result;
            _orgRoles = orgRolesResult.Success
                     ? _mapper.MapCollection<ListOrgRolesFieldsEx>(orgRolesResult.Value).ToList()
                     : new List<ListOrgRolesFieldsEx>();

            // Заполнить доп инфу по ролям
            _orgRoles = _orgRoles.ForEach( role =>
                                           {
                                               // A Count of 1 limits the default path of
                                               // GetEmitents to one organizer per role for roles
                                               // added through a group code (Take(role.Count)).
                                               role.Count = 1;
                                               // Group is the first group listing this role id, or
                                               // null. The filter that follows drops only roles
                                               // whose group code is "Dfa"; roles without a group
                                               // are kept.
                                               role.Group = _orgRoleGroups.FirstOrDefault( g => g.Roles.Contains( role.id ) );
                                           })
                                 .Where( r => r.Group?.Code.EqualsInvariant( "Dfa" ) != true )
                                 .ToList();
        }

        /// <summary>
        /// Returns false either when the call arguments cannot be turned into a request or when
        /// SetGenericError records a validation error on it.
        /// </summary>
        public bool TryCreateRequest( CallInfo callInfo, out IssueOrgAndRolesRequest request )
        {
            if ( !callInfo.TryCreateRequest( out request ) )
                return false;

            var fields = _resourceFieldsProvider.GetFields<CompanyColumnGroup>()
                                                .GetColumns();

            // Проверка полей

            if ( request.OrgFields.HasAny() )
            {
                var defaultFields = fields.Select( cf => cf.Code );
                // Collects the requested field codes that do not match the code of any known
                // column; these are reported as an invalid argument.
                var invalidFields = request.OrgFields.NotIn( defaultFields );

                if ( invalidFields.Any() )
                    return request.SetGenericError( BaseParamsParser.InvalidArgument( "Org Fields",
                                                                                      invalidFields,
                                                                                      new[] { "См. функцию-справочник RefCompanyFields" } ) );
            }
            else
            {
                // When no fields are requested, the columns flagged IsDefault are used, so
                // GetLayout always has a field list.
                request.OrgFields = fields.Where( c => c.IsDefault ).Select( c => c.Code ).ToArray();
            }

            // Проверка ролей
            request.ParsedRoles = request.ParseRoles();
            // Resolves roles now so the emptiness check below and GetFilter can use ResolvedRoles.
            request.ResolvedRoles = ResolveRoles( request );
            // The raw "roles" argument may be a string array or a scalar; for an array, only its
            // first element decides the switch.
            var rolesValue = callInfo.ArgValue<object>( "roles" );

            // проверку отключаем еще и для "*" и "#"
            switch ( rolesValue is string[] v ? v.First() : rolesValue?.ToString() )
            {
                case "#":
                // "#" always skips the check, because its real roles are only known after the
                // organizers are fetched in GetTable. "*" skips it only when the registry produced
                // nothing.
                case "*" when !request.ResolvedRoles.HasAny():
                    break;

                default:
                    // Any other value, for example an unknown code that resolves to nothing, is
                    // rejected.
                    if ( !request.ResolvedRoles.HasAny() )
                        return request.SetGenericError( "Ни одна роль не распознана" );

                    break;
            }

            // Ошибка при использовании автоочистки при роли #
            if ( request.AutoClean && request.Id.IsNone() && request.ExistingRolesRequested )
                return request.SetGenericError( "Невозможно использовать автоочистку при указании роли #" );

            return true;
        }

        /// <summary>
        /// Returns null on any failure. Errors are left on the request or in the log, apart from a
        /// cache miss in _companiesCache.
        /// </summary>
        public async Task<IList<ITableDefinition>> GetTable( IssueOrgAndRolesRequest request )
        {
            // Инициализация фильтра
            var filter = GetFilter( request );
            // GetFilter returns null after recording an invalid instrument id. It can also pass
            // through a null request.Filter.
            if ( filter == null )
                return null;

            // Поиск всех организаторов/должностных лиц/риэлторов/etc

            var organizersResult = await _infoApi.OrganizersAsync<OrganizersFieldsEx>( new OrganizersRequest { filter = filter } );

            if ( organizersResult.Unsuccessful( request.CallInfo.Logger, nameof(GetTable) ) )
                return null;

            var organizers = organizersResult.Value.ToList();

            // Если указана роль "#", обновить request.ParsedRole
            if ( request.AllRoles && request.ParsedRoles[0].Id == "#" )
            {
                // For "#", the parsed roles are replaced by the roles actually present among the
                // organizers, ordered by registry sort_order. Each Count is the number of
                // organizers holding that role. Example: roles 5, 5, 7 give [{5, Count 2}, {7,
                // Count 1}]. A role missing from the registry gets a null sort key, and
                // ResolveRoles later drops it.
                request.ExistingRolesRequested = true;
                request.ParsedRoles = organizers.GroupBy( o => o.id_org_role )
                                                .OrderBy( group => _orgRoles.FirstOrDefault( r => r.id == group.Key )?.sort_order )
                                                .Select( group => new ParsedRole
                                                                      {
                                                                          Id = group.Key.ToString(),
                                                                          Count = organizers.Count( o => o.id_org_role == group.Key )
                                                                      }).ToArray();

                // Re-resolving produces clones that carry the new counts. ExistingRolesRequested
                // switches GetEmitents to its per-organizer path.
                request.ResolvedRoles = ResolveRoles( request );
            }

            // Аккумулирование инфы по компаниям

            var companyIds = organizers.Select( o => o.fininstid?.ToString() )
                                       .NoNulls()
                                       .Distinct()
                                       .ToTypedIds();

            if ( !companyIds.Any() )
            {
                // Without any fininstid there is no company data to show, so the request fails.
                request.SetGenericError( "Не удалось получить список ID компаний" );
                return null;
            }

            if ( !_companiesCache.TryFindItems( companyIds, out var companyList ) )
                return null;

            // Only Item1's values are used as the company records to map.
            var companyData = _mapper.MapCollection<EmitentsFieldsEx>( companyList.Item1.Values );

            // Интеграция Эмитента и ролей
            organizers.ForEach( o =>
                                {
                                    // Each organizer gets its own shallow copy of the company.
                                    // GetEmitents later sets Role on it, which would otherwise
                                    // overwrite the role of every other organizer sharing that
                                    // company.
                                    o.Company = companyData.FirstOrDefault( c => c.fininstid == o.fininstid )
                                                           ?.CreateShallowClone();
                                });

            // Интеграция Должностей и Организаторов
            request.ResolvedRoles.ForEach( r =>
                                           {
                                               // Binds each resolved role to the organizers holding
                                               // it; the default path of GetEmitents reads
                                               // role.Organizers.
                                               r.Organizers = organizers.Where( o => o.id_org_role == r.id )
                                                                        .ToList();
                                           });

            // Поиск новых ролей
            var undefinedRoles = request.ResolvedRoles.Where( v => v.Group == null )
                                                      .Select( v => v.shortname_rus );

            // Roles outside every group can only arrive here through "*" or "#", because
            // group-code resolution always carries a group.
            if ( undefinedRoles.HasAny() )
            {
                request.Warnings.Add( $"Обнаружены новые роли, не добавленные в справочник групп ролей: {undefinedRoles.Join( ", " )}" +
                                      ". Новые роли исключены из результата" );

                // Removing them leaves only grouped roles, which the IsGroupRoles ordering in
                // GetLayout depends on.
                request.ResolvedRoles = request.ResolvedRoles.NoNulls( v => v.Group )
                                               .ToList();
            }

            return GetLayout( request, organizers );
        }

        /// <summary>
        /// Puts the chosen fields, field groups and rows into request.Data, then builds one
        /// single-row table per row.
        /// </summary>
        public IList<ITableDefinition> GetLayout( IssueOrgAndRolesRequest request, IEnumerable<OrganizersFieldsEx> organizers )
        {
            // Выбранные поля
            var tempFields = request.OrgFields.Select( of => _companyFields.FirstOrDefault( cf => cf.Code.EqualsInvariant( of ) ) )
                                              .ToList();

            // Выбранные группы полей
            var fieldGroups = _companyFieldGroups.Where( cfg => tempFields.Any( f => request.AreEqualCodes( f, cfg ) ) )
                          .Select( cfg => new SelectedFieldGroups
                                              {
                                                  Code = cfg.Code,
                                                  Name = cfg.GetTitle( request.ShowFieldGroup, request.Lang ),
                                                  Comment = cfg.GetDescription( request.Lang ),
                                                  Order = cfg.Order ?? 0,
                                                  MergeCount = tempFields.Count( f => request.AreEqualCodes( f, cfg ) )
                                              } )
                          .ToList();

            // Выбранные поля данных с упорядочиванием

            var fields = request.IsGroupFields
                             ? fieldGroups.SelectMany( g => tempFields.Where( f => f.GroupCode.EqualsInvariant( g.Code ) )
                                                                      .OrderBy( f => f.Order ) )
                             : tempFields;

            // Stores the layout metadata on the request alongside the tables.
            request.Data.CompanyFieldGroups = _companyFieldGroups;
            request.Data.FieldGroups = fieldGroups;
            request.Data.Fields = fields;

            // Поиск уникальных эмитентов

            var emitents = GetEmitents( request, organizers );

            // When roles are grouped, rows without a role are dropped and the rest are sorted by
            // group Order, then by role sort_order.
            if ( request.IsGroupRoles )
                emitents = emitents.NoNulls( v => v.Role )
                                   .OrderBy( v => v.Role.Group.Order )
                                   .ThenBy( v => v.Role.sort_order )
                                   .ToList();

            request.Data.Emitents = emitents;

            // Вывод

            return emitents.Select( emitent => new TableDefinition<EmitentsFieldsEx>( new[] { emitent } )
                                               {
                                                   // Every table shares the same columns, formats and
                                                   // localized comments; only its one row differs.
                                                   Orientation = request.TableOrientation,
                                                   Fields = fields.Select( f => f.DbColumn ),
                                                   Formats = fields.Select( f => f.NumberFormat ),
                                                   Comments = fields.Select( f => f.GetDescription( request.Lang ) ),
                                                   ShowComments = request.FullCommentDataRow,
                                                   CommentsLocation = default
                                               } )
                           .ToList<ITableDefinition>();
        }

        /// <summary>
        /// "*" returns the whole registry. Otherwise each parsed id is matched case-insensitively
        /// against group codes first. If it is not a group, a numeric id is looked up by registry
        /// id and any other value by role code. Unknown ids are skipped.
        /// </summary>
        public List<ListOrgRolesFieldsEx> ResolveRoles( IssueOrgAndRolesRequest request )
        {
            if ( request.ParsedRoles.HasAny() && request.ParsedRoles.First().Id == "*" )
                return _orgRoles.ToList();

            var duplicates = new HashSet<long>();
            var roles = new List<ListOrgRolesFieldsEx>();

            foreach ( var parsedRole in request.ParsedRoles )
            {
                // Группа ролей
                var group = _orgRoleGroups.FirstOrDefault( g => g.Code.Equals( parsedRole.Id, StringComparison.OrdinalIgnoreCase ) );

                if ( group != null )
                {
                    roles.AddRange( _orgRoles.Where( r => group.Roles.Contains( r.id ) ) );
                    continue;
                }

                // Роль отдельно
                var currentRole = request.TryParse( parsedRole.Id, out long roleId )
                                      ? _orgRoles.FirstOrDefault( o => o.id == roleId )
                                      : _orgRoles.FirstOrDefault( o => o.code?.Equals( parsedRole.Id, StringComparison.OrdinalIgnoreCase ) == true );

                if ( currentRole == null || duplicates.Contains( currentRole.id ) )
                    continue;

                // Создаем отдельную копию роли вне реестра
                currentRole = currentRole.CreateShallowClone();
                // Working on a clone lets Count, and later Organizers, apply to this request only,
                // leaving the shared registry role unchanged.
                currentRole.Count = parsedRole.Count;

                roles.Add( currentRole );
            }

            return roles;
        }

        /// <summary>
        /// Three row-building modes, chosen in this order: "*" (all organizers per role), "#" (one
        /// row per fetched organizer), and otherwise up to role.Count organizers per role.
        /// </summary>
        private List<EmitentsFieldsEx> GetEmitents(
            IssueOrgAndRolesRequest request,
            IEnumerable<OrganizersFieldsEx> organizers )
        {
            return GetRoleBasedData();

            ///////////////////////////////////////
            //              Локальные            //
            ///////////////////////////////////////

            // Основной алгоритм
            List<EmitentsFieldsEx> GetRoleBasedData()
            {
                // Every resolved role yields one row per matching organizer. When a role has no
                // organizers, it yields a single row with an empty company so the role still
                // appears.
                if ( request.ParsedRoles[0].Id == "*" )
                    return
                        request.ResolvedRoles.GroupJoin( organizers, 
                                                          role => role.id,
                                                          org => org.id_org_role,
                                                          ( role, orgs ) => orgs.Any()
                                                                            ? orgs.Select( org =>
                                                                                            {
                                                                                                var emitent = org?.Company ?? new EmitentsFieldsEx();
                                                                                                emitent.Role = role;
                                                                                                return emitent;
                                                                                            } )
                                                                            : new List<EmitentsFieldsEx>
                                                                              {
                                                                                  new() { Role = role }
                                                                              } )
                                              .SelectMany( companies => companies )
                                              .ToList();
                // Rows follow the fetch order of the organizers. A row's Role is null when its
                // role was not resolved; IsGroupRoles then removes such rows.
                if ( request.ExistingRolesRequested )
                    return organizers.Select( o =>
                                               {
                                                   var emitent = o.Company ?? new EmitentsFieldsEx();
                                                   emitent.Role = request.ResolvedRoles.FirstOrDefault( r => r.id == o.id_org_role );
                                                   return emitent;
                                               } )
                                     .ToList();

                // Example: a role with Count 1 and three organizers gives only the first
                // organizer's row; a role with no organizers gives one empty-company row.
                return request.ResolvedRoles
                              .Select( role => role.Organizers.HasAny()
                                                ? role.Organizers.Select( organizer =>
                                                                           {
                                                                               var emitent = organizer?.Company ?? new EmitentsFieldsEx();
                                                                               emitent.Role = role;
                                                                               return emitent;
                                                                           })
                                                                 .Take( role.Count )
                                                : new List<EmitentsFieldsEx>
                                                  {
                                                      new() { Role = role }
                                                  } )
                              .SelectMany( row => row )
                              .ToList();
            }
        }

        /// <summary>
        /// When Id is empty, the caller's own filter is returned unchanged. Otherwise the filter is
        /// built from the instrument's fintoolid, for example "fintoolid = 123 and id_org_role IN
        /// (5,7)".
        /// </summary>
        public string GetFilter( IssueOrgAndRolesRequest request )
        {
            // Если была передана конкретно компания (а не фильтр, объявленный вручную), то сузим фильтр до этой компании.
            if ( request.Id.IsNone() )
                return request.Filter;

            // An id unknown to the instrument cache records an invalid-id error and returns null,
            // which GetTable treats as failure.
            if ( !_finToolCache.TryFindItem( new TypedId( request.Id ), out var fintoolInfo ) )
            {
                request.SetGenericError( global::Common.BaseParamsParser.InvalidInstrumentId( request.Id ) );
                return null;
            }

            var filter = $"fintoolid = {fintoolInfo.Item2.fintoolid}";

            // The role restriction is omitted when AllRoles is set, so the fetch returns every
            // role and "#" can discover which ones exist.
            if ( !request.AllRoles && request.ResolvedRoles.HasAny() )
            {
                var rolesString = string.Join( ",", request.ResolvedRoles.Select( r => r.id ) );
                filter += $" and id_org_role IN ({rolesString})";
            }

            return filter;
        }

        /// <summary>
        /// One selected column group for the layout. MergeCount is how many selected fields fall
        /// into the group, and Order falls back to 0.
        /// </summary>
        public class SelectedFieldGroups
        {
            public string Name { get; set; }
            public string Comment { get; set; }
            public int Order { get; set; }
            public int MergeCount { get; set; }
            public string Code { get; set; }
        }
    }
}
