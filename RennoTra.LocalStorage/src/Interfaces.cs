/*
 * Declares the contracts of the add-in's database-backed local storage. ILocalStorage hands out
 * one repository per table, plus a generic lookup by model type. Each repository offers typed
 * reads and saves through IRepository<T>, built on the untyped table operations of IRepository,
 * and reaches its sibling repositories through its LocalStorage property. Repositories get
 * connections, a type parser and a logger from IConnection. Settings are kept per StorageSettings
 * key, and per-table bookkeeping (last update time and model hash) is kept per table name.
 */
using System;
using System.Collections.Generic;
using System.Data;
using RennoTra.Log;
using RennoTra.Models;

namespace RennoTra.LocalStorage
{
    public interface ILocalStorage : IBaseLocalStorage
    {
        IBaseFuturesListRepository BaseFuturesListRepository { get; }
        ICalendarRepository CalendarRepository { get; }
        ICompaniesRepository CompaniesRepository { get; }
        ICountriesRepository CountriesRepository { get; }
        ICurrenciesRepository CurrenciesRepository { get; }
        IDerivativesUderlyingAssetsRepo DerivativesUderlyingAssetsRepo { get; }
        IEnumsRepository EnumsRepository { get; }
        IEnumValuesRepository EnumValuesRepository { get; }
        IFilterListItemRepository FilterListItemRepository { get; }
        IFilterListRepository FilterListRepository { get; }
        IFintoolsRepository FintoolsRepository { get; }
        IFuturesRepository FuturesRepository { get; }
        IIndexesRepository IndexesRepository { get; }
        IMetadataRepository MetadataRepository { get; }
        IMoexSecuritiesRepository MoexSecuritiesRepository { get; }
        IObjectListItemRepository ObjectListItemRepository { get; }
        IObjectListRepository ObjectListRepository { get; }
        IOptionsRepository OptionsRepository { get; }
        IRepoSettingsRepository RepoSettingsRepository { get; }
        IRuPriceSecuritiesRepository RuPriceSecuritiesRepository { get; }
        ISessionRepository SessionRepository { get; }
        ISettingsRepository SettingsRepository { get; }
        ISubscriptionPrivilegesRepository SubscriptionPrivilegesRepository { get; }
        ISubscriptionRolesRepository SubscriptionRolesRepository { get; }
        ITelemetryRepository TelemetryRepository { get; }
        ITradingInstrumentsRepository TradingInstrumentsRepository { get; }
        IUserConfigurationRepository UserConfigurationRepository { get; }
        IDfaInstrumentsRepository DfaInstrumentsRepository { get; }
        void CheckModelsVersion(Version currentVersion);
        /// <summary>
        /// Typed lookup of the repository whose model is T, as an alternative to the named
        /// properties.
        /// </summary>
        IRepository<T> GetRepository<T>();
    }

    /// <summary>
    /// A list is a header row plus item rows. In ObjectListRepository, AddList returns the new
    /// header's ROWID or -1 when a save fails, and DeleteList reports whether the header row is
    /// gone.
    /// </summary>
    public interface IBaseListRepository<T, TItem> : IRepository<T>
    {
        long AddList(string name, Caches.CacheType cacheType, IEnumerable<TItem> items);
        bool UpdateList(long listId, IEnumerable<TItem> items);
        bool DeleteList(long listId);
    }

    public interface IConnection
    {
        /// <summary>
        /// Each write in the shown repositories passes forWrite true and disposes the connection
        /// after one command.
        /// </summary>
        IDbConnection GetConnection(bool forWrite = false);
        ITypesParser TypesParser { get; }
        IAddInLogger Logger { get; }
    }

    public interface IRepository<T> : IRepository {
        void SaveDataInBackground(IEnumerable<T> data);
        bool TrySaveData(IEnumerable<T> data);
        bool TrySaveData(IEnumerable<T> data, DateTime? saveDate);
        /// <summary>
        /// condition is a raw SQL WHERE fragment such as ListType=2, so any literal in it must be
        /// escaped by the caller, as KeyFilter does for quotes.
        /// </summary>
        IEnumerable<T> GetData(string condition = null, Dictionary<string, object> parameters = null);
    }

    public interface IRepository : IBaseRepository
    {
        /// <summary>
        /// The dh_ repositories override this with a model field name; the addin_ ones keep the
        /// base default.
        /// </summary>
        string PrimaryKey { get; }
        Type GetModelType();
        bool HasData();
        bool HasData(string condition);
        int DataCount(string condition = null);
        void CreateTable();
        /// <summary>
        /// RepoSettingsRepository.SaveModelHash stores this value per table, and GetModelHash reads
        /// it back.
        /// </summary>
        int GetModelHash();
        IEnumerable<T> ExecuteRead<T>(string query) where T : class, new();
        IEnumerable<object[]> GetDataArray(IEnumerable<string> fields, string condition = null);
        void DeleteData(string condition = null);
        void DeleteAllData();
        ILocalStorage LocalStorage { get; }
    }

    public interface IDHRepository
    {
        int GetMaxId();
    }

    /// <summary>
    /// SettingsRepository saves the member name (key.ToString()) in the Name column, not the
    /// number. Renaming a member therefore loses access to rows saved under the old name.
    /// </summary>
    public enum StorageSettings
    {
        ModelsVersion = 1,
        LatestTemplatesVersion = 2,
        LatestAddinVersion = 3,
        DebugVersion = 4,
        LastUsedAddinVersion = 5
    }

    public interface ISettingsRepository : IRepository<SettingsRepoModel>
    {
        T GetSetting<T>(StorageSettings key);
        void SetSetting<T>(StorageSettings key, T value);
        void DeleteSetting(StorageSettings key);
    }
    public interface IRepoSettingsRepository : IRepository<RepoSettingsModel>
    {
        DateTime? GetLastUpdate(IRepository repository);
        void SetLastUpdate(IRepository repository, DateTime lastUpdate);
        /// <summary>
        /// Takes a bare table name, matched against RepoName. The whole row is removed, including
        /// the stored model hash.
        /// </summary>
        void DeleteLastUpdate(string repoTableName);
        void DeleteAll();
        int? GetModelHash(IRepository repository);
        void SaveModelHash(IRepository repository);
    }
}
