/*
 * Hands out one repository per table, serves as the connection source for all of them, and drops
 * tables whose model shape has changed. Each repository property passes its interface type and a
 * factory to GetDBRepository. On first read it builds the repository, whose constructor creates
 * the table, and caches it in a concurrent dictionary; later reads return the cached instance.
 * Repositories call back into GetConnection, Logger and RepoSettingsRepository. CheckModelsVersion
 * uses reflection over this class's repository-typed properties to compare each repository's
 * current model hash with the stored one.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using RennoTra.Log;
using RennoTra.Models;

namespace RennoTra.LocalStorage
{
    /// <summary>
    /// BaseRepository takes an IConnection and casts it back to ILocalStorage, so any object passed
    /// to a repository constructor must implement both interfaces, as this class does.
    /// </summary>
    public class Database : ILocalStorage, IConnection
    {
        /// <summary>
        /// Threshold for showing progress.
        /// </summary>
        public const int MIN_RECORDS_FOR_PROGRESS = 1000;

        private readonly IConnectionManager _connectionManager;
        /// <summary>
        /// The key is the repository interface type, not the concrete class. Values are stored as
        /// IRepository and converted back with "as T" when they are returned.
        /// </summary>
        private readonly ConcurrentDictionary<Type, IRepository> _repositories = new ConcurrentDictionary<Type, IRepository>();

        public Database(IConnectionManager connectionManager,ITypesParser typesParser, IAddInLogger logger)
        {
            _connectionManager = connectionManager;
            TypesParser = typesParser;
            Logger = logger;
        }

        public ITypesParser TypesParser { get; }
        public IAddInLogger Logger { get; }

        /// <summary>
        /// Only repositories that have been read through a property at least once appear here; any
        /// others are absent until their first access.
        /// </summary>
        public IEnumerable<IBaseRepository> Repositories => _repositories.Values.Cast<IBaseRepository>();

        public IDbConnection GetConnection(bool forWrite = false)
        {
            // BaseRepository passes true for drops, saves, deletes and table creation, and uses
            // the default read connection for every query.
            return !forWrite ? _connectionManager.GetConnection() : _connectionManager.GetWriteConnection();
        }

        /// <summary>
        /// Stores the current models version, then drops every repository table whose stored model
        /// hash differs from the current one.
        /// </summary>
        public void CheckModelsVersion(Version currentVersion)
        {
            var sr = SettingsRepository;
            // A null value means no models version has been stored yet.
            var version = sr.GetSetting<string>(StorageSettings.ModelsVersion);

            // Version equality compares every component, so a stored "1.2" differs from a current
            // 1.2.0: the unset build part parses as -1, not 0. The setting is then rewritten. A
            // stored string that Version cannot parse makes the constructor throw.
            if (version == null || currentVersion != new Version(version))
            {
                sr.SetSetting(StorageSettings.ModelsVersion, currentVersion.ToString());
            }


            // Fetched once and reused for every repository in the loop; each property read would
            // otherwise repeat the CreateTable check.
            var repoSettings = RepoSettingsRepository;
            // Reading each repository property creates its repository, and with it its table, as a
            // side effect.
            GetType().GetProperties().Where(p => typeof(IRepository).IsAssignableFrom(p.PropertyType)).ForEach(p =>
            {
                // The Where filter keeps only properties whose declared type is assignable to
                // IRepository, so the cast does not discard a value of an unrelated type.
                var localRepo =  (p.GetValue(this) as IRepository)!;
                var localHash = localRepo.GetModelHash();

                // Null means this table has no stored hash row yet, for example on the first run
                // after a new repository is added.
                var storageHash = repoSettings.GetModelHash(localRepo);

                //Модели таблиц стали другие
                if (storageHash != null && storageHash.Value != localHash)
                {
                    // Example: a stored hash of 123 and a current hash of 456 drop the table.
                    // DropTable also clears the last-update mark, so DataCount returns 0 until a
                    // full save. DropTable throws if this repository instance is in the middle of
                    // TrySaveData.
                    localRepo.DropTable();
                }

                //Обновляем hash или создаем новую запись
                if (storageHash != localHash)
                {
                    // The test is true both when the hashes differ and when storageHash is null,
                    // because a null never equals an int. Matching hashes write nothing. A dropped
                    // table is created again on the next property read, or when a query hits "no
                    // such table".
                    repoSettings.SaveModelHash(localRepo);
                }
            });
        }

        /// <summary>
        /// Reads every property, which creates every repository and its table. Throws instead of
        /// returning null when no repository matches T.
        /// </summary>
        public IRepository<T>? GetRepository<T>()
        {
            // The search includes non-repository properties such as Logger and TypesParser. The
            // first value that implements IRepository<T>, in the order reflection returns the
            // properties, is the result.
            return (GetType()
                    .GetProperties()
                    .Select(p => p.GetValue(this) as IRepository<T>)
                    .FirstOrDefault(v => v != null)
                ?? throw new Exception($"Incorrect repo generic type {typeof(T)}"));
        }

        /// <summary>
        /// Cached by interface type. On a cache hit, CreateTable runs again so a table dropped in
        /// the meantime is recreated.
        /// </summary>
        private T? GetDBRepository<T>(Func<IRepository> repoGetter) where T : class
        {
            if (_repositories.TryGetValue(typeof(T), out var result))
            {
                // Each cached read therefore runs a sqlite_master lookup under that model's static
                // lock, even when the table already exists.
                result.CreateTable();
                return result as T;
            }

            // The repository constructor creates its table. Two threads can both build one; TryAdd
            // keeps the first, and the second caller gets its own instance.
            result = repoGetter.Invoke();

            _repositories.TryAdd(typeof(T), result);
            // If the built repository does not implement T, "as" yields null instead of throwing.
            return result as T;
        }

        /// <summary>
        /// Every property below follows the same pattern. The factory lambda runs only on a cache
        /// miss, and each new repository receives this Database as its connection.
        /// </summary>
        public IBaseFuturesListRepository BaseFuturesListRepository
        {
            get
            {
                return GetDBRepository<IBaseFuturesListRepository>(() => new BaseFuturesListRepository(this));
            }
        }
        public ICalendarRepository CalendarRepository
        {
            get
            {
                return GetDBRepository<ICalendarRepository>(() => new CalendarRepository(this));
            }
        }
        public ICompaniesRepository CompaniesRepository
        {
            get
            {
                return GetDBRepository<ICompaniesRepository>(() => new CompaniesRepository(this));
            }
        }
        public ICountriesRepository CountriesRepository
        {
            get
            {
                return GetDBRepository<ICountriesRepository>(() => new CountriesRepository(this));
            }
        }
        public ICurrenciesRepository CurrenciesRepository
        {
            get
            {
                return GetDBRepository<ICurrenciesRepository>(() => new CurrenciesRepository(this));
            }
        }
        public IDerivativesUderlyingAssetsRepo DerivativesUderlyingAssetsRepo
        {
            get
            {
                return GetDBRepository<IDerivativesUderlyingAssetsRepo>(() => new DerivativesUderlyingAssetsRepo(this));
            }
        }
        public IEnumsRepository EnumsRepository
        {
            get
            {
                return GetDBRepository<IEnumsRepository>(() => new EnumsRepository(this));
            }
        }
        public IEnumValuesRepository EnumValuesRepository
        {
            get
            {
                return GetDBRepository<IEnumValuesRepository>(() => new EnumValuesRepository(this));
            }
        }
        public IFilterListItemRepository FilterListItemRepository
        {
            get
            {
                return GetDBRepository<IFilterListItemRepository>(() => new FilterListItemRepository(this));
            }
        }
        public IFilterListRepository FilterListRepository
        {
            get
            {
                return GetDBRepository<IFilterListRepository>(() => new FilterListRepository(this));
            }
        }
        public IFintoolsRepository FintoolsRepository
        {
            get
            {
                return GetDBRepository<IFintoolsRepository>(() => new FintoolsRepository(this));
            }
        }
        public IFuturesRepository FuturesRepository
        {
            get
            {
                return GetDBRepository<IFuturesRepository>(() => new FuturesRepository(this));
            }
        }
        public IIndexesRepository IndexesRepository
        {
            get
            {
                return GetDBRepository<IIndexesRepository>(() => new IndexesRepository(this));
            }
        }
        public IMetadataRepository MetadataRepository
        {
            get
            {
                return GetDBRepository<IMetadataRepository>(() => new MetadataRepository(this));
            }
        }
        public IMoexSecuritiesRepository MoexSecuritiesRepository
        {
            get
            {
                return GetDBRepository<IMoexSecuritiesRepository>(() => new MoexSecuritiesRepository(this));
            }
        }
        public IObjectListItemRepository ObjectListItemRepository
        {
            get
            {
                return GetDBRepository<IObjectListItemRepository>(() => new ObjectListItemRepository(this));
            }
        }
        public IObjectListRepository ObjectListRepository
        {
            get
            {
                return GetDBRepository<IObjectListRepository>(() => new ObjectListRepository(this));
            }
        }
        public IOptionsRepository OptionsRepository
        {
            get
            {
                return GetDBRepository<IOptionsRepository>(() => new OptionsRepository(this));
            }
        }
        public IRepoSettingsRepository RepoSettingsRepository
        {
            get
            { 
                // BaseRepository.CreateTable skips writing a settings row when the repository
                // being created is this type, because that row would need this repository's own
                // table.
                return GetDBRepository<IRepoSettingsRepository>(() => new RepoSettingsRepository(this));
            }
        }
        public IRuPriceSecuritiesRepository RuPriceSecuritiesRepository
        {
            get
            {
                return GetDBRepository<IRuPriceSecuritiesRepository>(() => new RuPriceSecuritiesRepository(this));
            }
        }
        public ISessionRepository SessionRepository
        {
            get
            {
                return GetDBRepository<ISessionRepository>(() => new SessionRepository(this));
            }
        }
        public ISettingsRepository SettingsRepository
        {
            get
            {
                // Holds the ModelsVersion setting that CheckModelsVersion reads and rewrites.
                return GetDBRepository<ISettingsRepository>(() => new SettingsRepository(this));
            }
        }
        public ISubscriptionPrivilegesRepository SubscriptionPrivilegesRepository
        {
            get
            {
                return GetDBRepository<ISubscriptionPrivilegesRepository>(() => new SubscriptionPrivilegesRepository(this));
            }
        }
        public ISubscriptionRolesRepository SubscriptionRolesRepository
        {
            get
            {
                return GetDBRepository<ISubscriptionRolesRepository>(() => new SubscriptionRolesRepository(this));
            }
        }
        public ITelemetryRepository TelemetryRepository
        {
            get
            {
                return GetDBRepository<ITelemetryRepository>(() => new TelemetryRepository(this));
            }
        }
        public ITradingInstrumentsRepository TradingInstrumentsRepository
        {
            get
            {
                return GetDBRepository<ITradingInstrumentsRepository>(() => new TradingInstrumentsRepository(this));
            }
        }
        public IDfaInstrumentsRepository DfaInstrumentsRepository
        {
            get
            {
                return GetDBRepository<IDfaInstrumentsRepository>(() => new DfaInstrumentsRepository(this));
            }
        }
        public IUserConfigurationRepository UserConfigurationRepository
        {
            get
            {
                return GetDBRepository<IUserConfigurationRepository>(() => new UserConfigurationRepository(this));
            }
        }
    }
}
