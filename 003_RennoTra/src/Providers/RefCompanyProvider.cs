/*
 * Answers company reference calls from the companies cache. TryCreateRequest checks the id type
 * and the requested field names against the cache and the resource field groups, then stores the
 * resolved columns on the request. GetData reads those resolved columns to shape a one-company
 * table, so it relies on TryCreateRequest having succeeded first. GetRefCompany and
 * ListCompanyRefParams bypass the request and return raw value arrays looked up by property name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Common;
using Common.RowExtensions;
using Common.TableExtensions;
using DataHubAdapter;
using Efir.DataHub.Models.Models.Info;
using RennoTra.Caches;
using RennoTra.Models;

namespace RennoTra.Providers
{
    public class RefCompanyProvider : IRefCompanyProvider
    {
        private readonly IResourceFieldsProvider _resourceFieldsProvider;
        private readonly ICompaniesCache _companiesCache;

        public RefCompanyProvider(IResourceFieldsProvider resourceFieldsProvider, ICompaniesCache companiesCache)
        {
            _resourceFieldsProvider = resourceFieldsProvider;
            _companiesCache = companiesCache;
        }

        /// <summary>
        /// Looks up the id together with its type and uses only the first match. With no match it
        /// records a not-found error on the call and returns null. Every column list comes from
        /// ResolvedFields in the same order, so fields, formats, captions and comments stay
        /// aligned.
        /// </summary>
        public ITableDefinition GetData(RefCompanyRequest request)
        {
            var id = new TypedId(request.CompanyId, request.IdType);

            var items = _companiesCache.FindItems(new[] { id }).Item1;

            if (!items.Any())
            {
                request.CallInfo.SetError(BaseParamsParser.NotFoundInstrumentId(new[] { id.ToString() }));
                return null;
            }

            var result = new TableDefinition<EmitentsFieldsReduced>(new[] { items.First().Value })
            {
                Fields = request.ResolvedFields.Select(f => f.CompanyColumn.DbColumn),
                Formats = request.ResolvedFields.Select(f => f.CompanyColumn.NumberFormat),
                Captions = request.ResolvedFields.Select(f => f.CompanyColumn.GetTitle(request.ShowTitle, request.Lang)),
                Comments = request.ResolvedFields.Select(f => f.CompanyColumn.GetDescription(request.Lang)),
                Orientation = request.IsString ? Orientation.Horizontal : Orientation.Vertical,
                ShowHeader = request.ShowTitle == CaptionShowMode.None ? ShowHeader.None : ShowHeader.Caption,
                HeaderBeforeFormula = true,
                ShowComments = request.ShowNotes
            };

            return result;
        }

        /// <summary>
        /// The out parameter is assigned even on failure, so callers can read the error set on it.
        /// </summary>
        public bool TryCreateRequest(CallInfo call, out RefCompanyRequest request)
        {
            var init = BaseParamsParser.TryCreateRequest(call, out RefCompanyRequest req);
            request = req;

            if (!init)
            {
                return false;
            }

            // Drops fields for which IsNone is true before validation.
            request.Fields = request.Fields.Where(f => f.IsNone() == false).ToArray();

            var idTypes = _companiesCache.IdFields.Select(v => v.Name).ToHashSetInvariant();
            // An id type for which IsNone is true passes; any other value must match a name in the
            // cache's IdFields.
            if (!request.IdType.IsNone() && !idTypes.Contains(request.IdType))
            {
                return request.SetGenericError(BaseParamsParser.InvalidArgument("Type ID",
                    request.IdType, idTypes));
            }

            var orgGroups = _resourceFieldsProvider.GetFields<CompanyColumnGroup>();
            var orgGroupsCols = orgGroups.GetColumns();

            // Allowed names are every group code, every column code and "*", so a request may name
            // a whole group or a single column.
            var allfields = orgGroups.Select(g => g.Code).ToList();
            allfields.AddRange(orgGroupsCols.Select(f => f.Code));

            // Runs only after the name check passes. For "*" it takes every column of every group.
            // Otherwise each name maps to the first column whose own code or group code matches,
            // ignoring case, so a group name yields only that group's first column. Names with no
            // match are dropped. With IsGroup set, the list is sorted by group Order, and OrderBy
            // keeps the original order within a group.
            IEnumerable<RefCompanyResolvedField> ResolveFields()
            {
                var result = new List<RefCompanyResolvedField>();
                if (!(req.Fields.HasAny()))
                {
                    return result;
                }

                var allItems = orgGroups.SelectMany(item => item.Columns.Select(l => new RefCompanyResolvedField(item, l)));
                if (req.Fields.Contains("*"))
                {
                    result.AddRange(allItems);
                }
                else
                {
                    result.AddRange(req.Fields.Select(f => allItems.FirstOrDefault(
                        i => i.CompanyColumn.Code.Equals(f, StringComparison.InvariantCultureIgnoreCase) ||
                             i.CompanyColumnGroup.Code.Equals(f, StringComparison.InvariantCultureIgnoreCase))).NoNulls());
                }

                if (!req.IsGroup)
                {
                    return result;
                }
                return result.OrderBy(item => item.CompanyColumnGroup.Order).ToList();
            }

            allfields.Add("*");
            var missingFields = request.Fields.NotIn(allfields);
            if (missingFields.HasAny())
            {
                return request.SetGenericError(BaseParamsParser.InvalidArgument("Fields",
                    missingFields, new[] { "См. функцию-справочник RefCompanyFields" }));
            }
            request.ResolvedFields = ResolveFields();
            return true;
        }

        /// <summary>
        /// Returns null when the id is not in the cache. Otherwise it reads the named fields from
        /// the cached item by property name, leaving out paging members.
        /// </summary>
        public object[] GetRefCompany(string id, string idType, string[] fields)
        {
            if (!_companiesCache.TryFindItem(new TypedId(id, idType), out var val))
            {
                return null;
            }

            var item = val.Item2;
            var idFields = item.GetType().GetPropertiesDict().WithoutPagingBase();

            return item.GetValuesArray(fields, idFields);
        }

        public object[,] ListCompanyRefParams(string[] ids, string[] fields, string idType = null)
        {
            if (!_companiesCache.TryFindItems(ids.ToTypedIds(idType), out var items))
            {
                return null;
            }

            // With no fields given, every property of EmitentsCacheFields except paging members is
            // returned.
            fields ??= typeof(EmitentsCacheFields).GetPropertiesDict().WithoutPagingBase().Select(v => v.Value.Name).ToArray();

            return items.Item1.Select(v => v.Value).GetValuesArray(fields);
        }
    }
}
