/*
 * Builds the list of main reference fields (code, Russian and English names, group and subgroup)
 * from field metadata. The metadata comes from local storage when it already holds data; otherwise
 * it is fetched from the BridaZo API and then saved locally. The privilege-checking method then
 * returns either the full list or only the fields allowed by the narrower subscription. With
 * neither privilege it logs an error and returns null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DataHubAdapter;
using Efir.DataHub.Models.Models.Info;
using Efir.DataHub.Models.Requests.V2.BridaZo;
using RennoTra.LocalStorage;
using RennoTra.Log;
using RennoTra.Models;

namespace RennoTra.Providers
{
    /// <summary>
    /// Провайдер для получения различных полей справочников
    /// </summary>
    public class MainReferenceFieldsProvider : IMainReferenceFieldsProvider
    {
        private readonly IBridaZoApi _bridaZoApi;
        private readonly ISubscriptionProvider _subscriptionProvider;
        private readonly IAddInLogger _logger;
        private readonly ILocalStorage _database;


        public MainReferenceFieldsProvider(IBridaZoApi bridaZoApi, ISubscriptionProvider subscriptionProvider, IAddInLogger logger, ILocalStorage database)
        {
            _bridaZoApi = bridaZoApi;
            _subscriptionProvider = subscriptionProvider;
            _logger = logger;
            _database = database;
        }

        /// <summary>
        /// Загружает поля основного справочника с проверкой подписки
        /// </summary>
        /// <returns></returns>
        public async Task<IEnumerable<MetadataColumns>> LoadMainReferenceFieldsWithPrivilegeCheckingAsync()
        {
            // The full reference privilege is checked first, so a user holding both privileges
            // gets the unfiltered list.
            if (await _subscriptionProvider.HasPrivilegeAsync(Privilege.InfoFintoolReferenceData))
            {
                return await LoadMainReferenceColumnsAsync();
            }

            if (await _subscriptionProvider.HasPrivilegeAsync(Privilege.InfoIFXFintoolRefData))
            {
                // Field codes allowed by the narrower subscription are the property names of
                // IFXFintoolRefDataFields.
                var baseFields = typeof(IFXFintoolRefDataFields).GetPropertyNames().ToHashSetInvariant();
                var metadata = await LoadMainReferenceColumnsAsync();
                return metadata?.Where(v => baseFields.Contains(v.Code));
            }

            _logger.Error("Отсутствует подписка на справочник глобальных инструментов. Обратитесь в службу поддержки.");

            // Callers get null here, not an empty list, so they must check for it.
            return null;
        }

        /// <summary>
        /// Загружает поля основного справочника
        /// </summary>
        /// <returns></returns>
        public async Task<IEnumerable<MetadataColumns>> LoadMainReferenceColumnsAsync()
        {

            var hasData = _database.MetadataRepository.HasData();
            // The service columns "rn" and "counter" are removed before the downloaded list is
            // saved.
            var metadata = hasData
                ? _database.MetadataRepository.GetData()
                : (await _bridaZoApi.GetMetadataAsync(new MetadataRequest { MethodName = "/BridaZo/SelectFintoolCache" }).ValueOrThrow())
                .Where(v => v.codename != "rn" && v.codename != "counter");

            // Only freshly downloaded metadata is saved; data that came from storage is not
            // written back.
            if (!hasData)
                _database.MetadataRepository.TrySaveData(metadata);

            // The projection is deferred, so each enumeration of the result builds new
            // MetadataColumns objects.
            return metadata
                .Select((v, i) => new MetadataColumns
                {
                    Code = v.codename,
                    NameRus = v.description_rus,
                    NameEng = v.description_eng,
                    GroupCode = v.field_group,
                    SubGroup = v.field_subgroup
                });
        }
    }
}
