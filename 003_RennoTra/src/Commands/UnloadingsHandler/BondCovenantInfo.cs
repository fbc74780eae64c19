/*
 * Builds the worksheet table of covenants for the bonds chosen on the form. GetUpdateOptionsAsync
 * requests covenants by the numeric ids of the chosen codes and copies naming and status fields
 * from the cached instrument onto each covenant row. It keeps only one of the two covenant-type
 * columns to suit the header type. It then sorts rows by status rank and after that by several
 * name fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using NetOffice.ExcelApi;
using AutoMapper;
using DataHubAdapter;
using RennoTra.Common;
using RennoTra.Forms;
using RennoTra.Caches;
using RennoTra.Log;
using RennoTra.Models;
using RennoTra.Providers;
using ExcelDna.Integration;
using System.Collections;
using BondCalculator.AccruedInterest.Models;

namespace RennoTra.Commands.UnloadingsHandler
{
    internal class BondCovenantInfo : BaseNonmodalCommand<ISelectObjectsForm, CovenantInfoSettings, BondCovenantInfoFieldsCmd>
    {
        private readonly IBondApi _bondApi;
        private readonly IFinToolCache _fintoolCache;
        private readonly IUniversalFieldsProvider _fieldsProvider;

        public BondCovenantInfo(IBondApi api,
            IFinToolCache cache,
            IUniversalFieldsProvider fieldsProvider)
        {
            _bondApi = api;
            _fintoolCache = cache;
            _fieldsProvider = fieldsProvider;
        }

        protected override void SetForm(ISelectObjectsForm form, CovenantInfoSettings settings, Worksheet worksheet)
        {
            form.SetColumns<CovenantsInfoFieldsEx>();
            form.ResolveCache<IFinToolCache>();
        }

        /// <summary>
        /// Ranks statuses for sorting. Any status not listed, null included, gets 11 and sorts
        /// last; for example, a "Погашен" row (6) follows a "Дефолт" row (4).
        /// </summary>
        private static int GetStatusOrder(CovenantsInfoFieldsEx item) => item.Status switch
        {
            "В обращении" => 0,
            "Размещен" => 1,
            "Размещается" => 2,
            "Готовится" => 3,
            "Дефолт" => 4,
            "Не определено" => 5,
            "Погашен" => 6,
            "Досрочно погашен" => 7,
            "Приостановлен" => 8,
            "Прекращение" => 9,
            "Списано" => 10,
            _ => 11,
        };

        public override async Task<ListObjectUpdateOptions> GetUpdateOptionsAsync(CovenantInfoSettings settings)
        {
            // Every code Id must be a numeric string, since long.Parse throws FormatException
            // otherwise. Requests go out for all ids, whether or not the cache found them.
            var ids = settings.Codes.Select(v => long.Parse(v.Id)).ToArray();
            var (fintoolDict, notFoundedCodes) = _fintoolCache.FindItems(settings.Codes);
            var requests = ids.Select(v => new CovenantRequest { fintoolId = v });
            IEnumerable<CovenantsInfoFieldsEx> covenantsInfo = await _bondApi.CovenantsInfoAsync(requests).ValueOrThrow();
            var idsMap = fintoolDict.ToPrimaryIdDictionary();
            covenantsInfo.ForEach(v =>
            {
                // When the covenant's FintoolId has no cached instrument, the lookup yields a
                // default tuple, so these fields are set to null rather than failing.
                var fintoolFields = idsMap.GetValueOrDefault(v.FintoolId).Item2;
                v.FaceFTName = fintoolFields?.faceftname;
                v.ISINcode = fintoolFields?.isincode;
                v.NickName = fintoolFields?.nickname;
                v.RegCode = fintoolFields?.regcode;
                v.SecurityType = fintoolFields?.securitytype;
                v.Status = fintoolFields?.status;
            });

            var headerType = settings.HeaderType;
            IEnumerable<BaseColumns> fields = _fieldsProvider.GetFields<CovenantsInfoFieldsEx>();
            // Short names keep only the short covenant-type column, and full names keep only the
            // full type name; any other header type keeps both columns.
            fields = headerType == HeaderTypes.ShortNames ? fields.Where(v => v.Code != $"CovenantsInfo.{nameof(CovenantsInfoFieldsEx.CovenantTypeName)}")
                : headerType == HeaderTypes.FullNames ? fields.Where(v => v.Code != $"CovenantsInfo.{nameof(CovenantsInfoFieldsEx.CovenantShortType)}")
                : fields;
            var options = fields.GetCommonOptions(covenantsInfo.OrderBy(GetStatusOrder)
                .ThenBy(v => v.SecurityType)
                .ThenBy(v => v.FaceFTName)
                .ThenBy(v => v.NickName)
                .ThenBy(v => v.ISINcode)
                .ThenBy(v => v.covenant_type_name), settings);
            return options;
        }
    }
}
