using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using RennoTra.Log;
using RennoTra.LocalStorage;
using RennoTra.Models;
using DataHubAdapter;

namespace RennoTra.Caches
{
    /// <summary>
    /// Базовый класс для сервиса обновления кэшей.
    /// </summary>
    /// <typeparam name="TRepoItem">Тип элемента кэша в репозитории</typeparam>
    abstract class BaseCacheUpdater<TRepoItem> : ICacheUpdater
    {
        /// <summary>
        /// Интервал обновления кэша в минутах
        /// </summary>
        private const int UPDATE_PERIOD_MINUTES = 60;

        /// <summary>
        /// Таймер запуска обновления кэша
        /// </summary>
        private static readonly System.Timers.Timer _timer = new System.Timers.Timer(
            TimeSpan.FromMinutes(UPDATE_PERIOD_MINUTES).TotalMilliseconds
        );

        /// <summary>
        /// Запускает таймер на обновление кэша с установленным промежутком в всех кэшах.
        /// Если кэш ещё не обновлялся, запускает обновление сразу без ожидания таймера.
        /// </summary>
        public void StartUpdateTimer()
        {
            // The timer is static, so one timer is shared by every updater of the same TRepoItem
            // type; only the first caller starts it.
            if (!_timer.Enabled)
            {
                _timer.Start();
            }

            // Without this, a cache that has never loaded would wait up to 60 minutes for its
            // first tick.
            if (!_updated)
            {
                Task.Run(StartUpdate);
            }
        }

        /// <summary>
        /// Хранилище для работы с БД.
        /// </summary>
        private readonly ILocalStorage _storage;
        /// <summary>
        /// Сервис логирования
        /// </summary>
        private readonly IAddInLogger _logger;
        /// <summary>
        /// Фабрика экземпляров кэша
        /// </summary>
        private readonly Func<IUpdateableCache> _cache;
        /// <summary>
        /// Репозиторий кэша
        /// </summary>
        private readonly IRepository<TRepoItem> _repository;
        /// <summary>
        /// Флаг, указывает, что кэш был обновлен за последние UPDATE_PERIOD_MINUTES минут.
        /// </summary>
        private bool _updated = false;
        /// <summary>
        /// Блокировка важных операций вокруг "Busy" и "_updated"
        /// </summary>
        private readonly object _stateLock = new object();

        /// <summary>
        /// Получает данные для кэша
        /// </summary>
        protected abstract Task<IQueryResult<IEnumerable<TRepoItem>>> GetDataAsync(DateTime? lastUpdate);

        /// <summary>
        /// Данные загружаемые при необходимости
        /// </summary>
        protected IQueryResult<IEnumerable<TRepoItem>> SavingData { get; set; }

        /// <summary>
        /// Поле, по которому производится фильтрация при запросе новых записей при инкрементальном обновлении
        /// </summary>
        public virtual string UpdateTimeField { get; }

        /// <summary>
        /// Флаг, указывает загружается ли кэш.
        /// </summary>
        private bool _downloading = false;
        /// <summary>
        /// Флаг, указывает записываются ли данные в кэш.
        /// </summary>
        private bool _updating = false;

        /// <summary>
        /// Дата сохранения данный в кэш.
        /// </summary>
        private DateTime? _saveDate = null;

        /// <summary>
        /// Выполняется ли загрузка/обновление кэша
        /// </summary>
        public bool Busy => _downloading || _updating;

        /// <summary>
        /// Признак возможности инкрементального обновления кэша
        /// </summary>
        public virtual bool IncrementalCache { get; }

        /// <summary>
        /// Дата последнего обновления данных
        /// </summary>
        private DateTime? LastUpdate => _storage.RepoSettingsRepository.GetLastUpdate(_repository);

        /// <summary>
        /// Есть ли данные в репозитории
        /// </summary>
        /// <returns>Есть ли данные в репозитории</returns>
        public bool HasDataInRepo() => _repository.HasData() && LastUpdate.HasValue;

        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="BaseCacheUpdater{TRepoItem}"/>.
        /// </summary>
        /// <param name="cache">Фабрика экземпляров кэша</param>
        /// <param name="storage">Локальное хранилище данных</param>
        /// <param name="logger">Сервис логирования аддина</param>
        public BaseCacheUpdater(Func<IUpdateableCache> cache, ILocalStorage storage, IAddInLogger logger)
        {
            _cache = cache;
            _storage = storage;
            _logger = logger;
            _repository = _storage.GetRepository<TRepoItem>();

            // Each instance adds a handler to the shared static timer, so every updater of this
            // type runs StartUpdate on each tick.
            _timer.Elapsed += (s, e) => Task.Run(StartUpdate);
        }

        /// <summary>
        /// Тип кэша, к которому относится обновление
        /// </summary>
        public CacheType CacheType => _cache().CacheType;

        /// <summary>
        /// Сбрасывает отметку о том что данные были обновлены.
        /// </summary>
        public void Reset()
        {
            // Clearing _saveDate also lifts the 60-minute throttle in StartUpdate, so the next
            // call reloads at once, from the service rather than from data kept before the reset.
            _updated = false;
            _saveDate = null;
            SavingData = null;
        }

        /// <summary>
        /// Запускает процесс обновления данных кэша.
        /// </summary>
        private void StartUpdate()
        {
            // Если таймер на обновление данных не запущен, запускаем.
            if (!_timer.Enabled)
            {
                _timer.Start();
            }

            // Проверим что кэш не занят.
            lock (_stateLock)
            {
                // This skips the run while a download or save is in progress, or when the last
                // save is less than 60 minutes old. Example: saved at 10:00, a tick at 10:30
                // returns here and a tick at 11:00 runs.
                if (Busy || _saveDate.HasValue && (DateTime.Now - _saveDate.Value).TotalMinutes < UPDATE_PERIOD_MINUTES)
                {
                    return;
                }

                // The flags are set inside the lock so that two concurrent calls cannot both pass
                // the Busy check.
                _cache().CacheState = CacheState.Updating;

                _downloading = true;
            }

            _saveDate = DateTime.Now;

            // A null lastUpdate asks for a full load. That happens when the repository is empty
            // and the cache is not incremental; otherwise the stored date is used.
            var lastUpdate = !_repository.HasData() && !IncrementalCache ? null : LastUpdate;

            // SavingData may already hold data that a subclass loaded earlier, and then it is
            // reused. The async fetch is run on the thread pool and blocked on, so the calling
            // thread waits for the whole download.
            SavingData ??= Task.Run(async () => await GetDataAsync(lastUpdate)).Result;
            if (SavingData.Fail)
            {
                _logger.Warn(_cache().CacheType.GetEnumDescription() + " не был обновлен из-за ошибки: " + SavingData.Exception.FullMessage());
            }
            lock (_stateLock)
            {
                _downloading = false;
                _updating = true;

                // _updated is set even when the fetch failed, so StartUpdateTimer will not start
                // another immediate run until Reset is called.
                _updated = true;
            }

            // Saving runs in the background. _updating stays true until SaveData clears it, which
            // keeps Busy true in the meantime.
            Task.Run(() => SaveData(SavingData, lastUpdate));
        }

        /// <summary>
        /// Возвращает все данные кэша.
        /// </summary>
        /// <returns>Тип данных <see cref="IEnumerable{T}"/> — сохранённые данные кэша.</returns>
        public IEnumerable<object> GetAll()
        {
            // If the cache is not already in the Cached state and no work is running, a load is
            // started synchronously on this thread.
            if (!_updating && !_downloading && _cache().CacheState != CacheState.Cached)
            {
                StartUpdate();
            }

            // This polls every 100 ms until the download produces a result. It returns at once if
            // no download is running.
            while (_downloading && SavingData == null)
            {
                Thread.Sleep(100);
            }
            // The data still held in memory, else what SaveData has stored in the repository
            // before clearing SavingData.
            return SavingData?.Value?.Cast<object>() ?? _repository.GetData().Cast<object>();
        }

        public IEnumerable<object[]> GetKeyValues()
            => _repository.GetDataArray(_cache().IdFields.Select(v => v.QueryName ?? v.Name).ToArray());

        /// <summary>
        /// Обновляет и записывает данные в кэш.
        /// </summary>
        /// <param name="data">Обновлённые данные.</param>
        protected void SaveData(IQueryResult<IEnumerable<TRepoItem>> data, DateTime? lastUpdate = null, bool forceDownload = false)
        {
            // A failed or empty result clears the held data and skips the save. The state becomes
            // Cached only on success, so after a failure the next GetAll starts a new load.
            if (data.Fail || data.Value.HasNothing())
            {
                SavingData = null;
                lock (_stateLock)
                {
                    _updating = false;
                    if (!data.Fail)
                    {
                        _cache().CacheState = CacheState.Cached;
                    }
                }
                return;
            }

            lock (_stateLock)
            {
                _updating = true;
                if (forceDownload)
                {
                    _cache().CacheState = CacheState.Updating;
                }
            }

            SavingData = data;

            PropertyInfo pkeyProp = _repository.PrimaryKey.Is()
                ? data.Value.First().GetType().GetProperty(_repository.PrimaryKey)
                : null;

            PropertyInfo updateTimeProp = UpdateTimeField.Is()
                ? data.Value.First().GetType().GetProperty(UpdateTimeField)
                : null;

            // The save date becomes the newest update-time value minus one second, so the next
            // incremental query also returns records changed in that same second. If there is no
            // update field, or no record has a date, the start time set in StartUpdate is kept.
            _saveDate = data.Value.Max(v => updateTimeProp?.GetValue(v) is DateTime date ? date : (DateTime?)null)?.AddSeconds(-1) ?? _saveDate;

            // This always saves the full data.Value, not items. Recursion with a smaller batch
            // therefore repeats the full save.
            bool Save(IEnumerable<TRepoItem> items)
            {
                if (!_repository.TrySaveData(data.Value, _saveDate))
                {
                    return false;
                }
                if (pkeyProp == null)
                {
                    return true;
                }
                // The key column is cast straight to long, so keys stored as another type would
                // throw here.
                HashSet<long> primaryKeys = _repository.GetDataArray(new[] { _repository.PrimaryKey }).Select(v => (long)v[0]).ToHashSet();
                long? PrimaryKey(TRepoItem item)
                {
                    object key = pkeyProp.GetValue(item);
                    if (key is long l)
                    {
                        return l;
                    }
                    else if (key is int i)
                    {
                        return i;
                    }
                    return null;
                }
                TRepoItem[] batch = items.Where(v =>
                {
                    long? key = PrimaryKey(v);
                    return key.HasValue && !primaryKeys.Contains(key.Value);
                }).ToArray();
                // If none of the items appear in the repository after the save, this is treated as
                // a failure. If only some are missing, the save is retried with those items.
                if (batch.Length != 0 && items.Count() == batch.Length)
                {
                    return false;
                }
                else if (!batch.Any())
                {
                    return true;
                }
                else
                {
                    return Save(batch);
                }
            }
            string GetCacheName() => _cache().CacheType.GetEnumDescription() ?? "Кэш " + _cache().GetType().Name;

            if (Save(data.Value))
            {
                // The primary ids are reloaded only after a successful save, so the cache sees the
                // new keys.
                _cache().LoadPrimaryIds();
                if (lastUpdate.HasValue)
                {
                    int allItemsCount = _repository.DataCount();
                    _logger.Info($"{GetCacheName()} обновлен ({data.Value.Count()} новых или измененных записей, всего {allItemsCount})");
                }
                else
                {
                    _logger.Info($"{GetCacheName()} сохранен ({data.Value.Count()} записей)");
                }
            }
            else
            {
                _logger.Warn(GetCacheName() + " не был сохранен");
            }
            lock (_stateLock)
            {
                // The state is reset even when the save failed, so the cache is marked Cached
                // either way.
                SavingData = null;
                _updating = false;
                _cache().CacheState = CacheState.Cached;
            }
        }
    }
}
