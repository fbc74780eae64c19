/*
 * Collects usage telemetry records and sends them to the system API in batches. Each public Add
 * method builds a record and queues it on the thread pool. Under a shared lock, records gather in
 * memory and are saved to local storage every MAX_MEMORY_RECORDS. Once every TELEMERY_SIZE
 * records, all stored rows are read in ROWID order and sent in batches. Successfully sent rows are
 * deleted. When a send fails, storage is trimmed so only the newest rows remain. The static
 * constructor also sends leftover stored rows on first use.
 */
#nullable enable

namespace RennoTra.Helpers
{
    using Efir.DataHub.Models.Models.System;
    using Efir.DataHub.Models.Requests.V2.System;
    using RennoTra.LocalStorage;
    using RennoTra.Log;
    using RennoTra.Models;
    using System;
    using System.Linq;
    using System.Reflection;
    using System.Threading.Tasks;
    using Task = System.Threading.Tasks.Task;

    internal static class Telemetry
    {
        // кол-во записей, при которых груп. в пакетах происходит отправка телеметрии
        const int TELEMERY_SIZE = 1000;
        /// <summary>
        /// The cap on stored rows that applies after a failed send.
        /// </summary>
        const int MAX_STORE_RECORDS = 30000;
        /// <summary>
        /// Records held in memory before they are flushed to local storage.
        /// </summary>
        const int MAX_MEMORY_RECORDS = 100;


        #region Вспомогательные

        private readonly static System.Collections.Generic.List<TelemetryItemEx> _statsRecords;
        private readonly static IAddInLogger _logger;
        private readonly static DataHubAdapter.ISystemApi _systemApi;
        private readonly static ITelemetryRepository _repo;

        private static readonly object _lock = new object();
        /// <summary>
        /// Counts records since the last send and is guarded by _lock. Because it resets at 1000, a
        /// multiple of 100, each send happens right after a memory flush. For example, record 1000
        /// triggers the tenth flush and then a send.
        /// </summary>
        private static int _recordsCount = 0;

        static Telemetry()
        {
            _statsRecords = new System.Collections.Generic.List<TelemetryItemEx>(MAX_MEMORY_RECORDS);
            _logger = EfirContainer.Resolve<IAddInLogger>();
            _systemApi = EfirContainer.Resolve<DataHubAdapter.ISystemApi>();
            _repo = EfirContainer.Resolve<ILocalStorage>().TelemetryRepository;

            // Rows left in storage are sent as soon as the class is first touched, if sending is
            // enabled.
            if (EfirContainer.AppSettings.SendTelemetry && _repo.HasData())
                SendData();
        }

        #endregion

        #region Добавление записей

        /// <summary>
        /// Добавление записи о запуске системных или пользовательских команд
        /// </summary>
        public static void AddCOMRecord(MethodBase caller, ITemplatesTelemetry? templatesTelemetry)
        {
            // The object id is "Type.Method"; for example, method Run on type Menu gives
            // "Menu.Run". The template fields stay null when no template telemetry is passed.
            AddRecord(ObjectType.System, $"{caller.DeclaringType.Name}.{caller.Name}", templateName: templatesTelemetry?.ObjectTypeName, templateVersion: templatesTelemetry?.ObjectTypeVersion);
        }

        /// <summary>
        /// Добавление записи о запуске команд
        /// </summary>
        public static void AddCommandRecord(string callerName, CallType callType, string tempName, string tempVer)
        {
            AddRecord(ObjectType.Command, callerName, callType, templateName: tempName, templateVersion: tempVer);
        }

        /// <summary>
        /// Добавление записи о вызове функций
        /// </summary>
        public static void AddFunctionRecord(string callerName, bool fromMenu, string tempName, string tempVer)
        {
            // A false fromMenu is recorded as HOTKEYS.
            AddRecord(ObjectType.Function, callerName, fromMenu ? CallType.MENU : CallType.HOTKEYS, templateName: tempName, templateVersion: tempVer);
        }

        /// <summary>
        /// Добавление записи о действии над шаблонами
        /// </summary>
        public static void AddTemplateRecord(string objectAction, string tempName, string tempVer)
        {
            AddRecord(ObjectType.Template, tempName, action: objectAction, templateName: tempName, templateVersion: tempVer);
        }

        /// <summary>
        /// Добавление общей записи телеметрии
        /// </summary>
        private static void AddRecord(ObjectType objectType, string callerName, CallType? callType = null,
                                      string? action = null, string? templateName = null, string? templateVersion = null)
        {
            // Nothing is built or stored while telemetry is disabled.
            if (!EfirContainer.AppSettings.SendTelemetry)
                return;

            var record = new TelemetryItemEx
            {
                ObjectType = objectType,
                CallType = callType,
                CallTime = DateTime.Now,
                ObjectId = callerName,
                ObjectAction = action,
                ObjectTypeName = templateName,
                ObjectTypeVersion = templateVersion
            };
            // CallTime is captured before queuing, so it reflects the call and not when the
            // background task runs.
            Task.Run(() => AddRecord(record));
        }

        private static void AddRecord(TelemetryItemEx record)
        {
            var isSend = false;

            // The list and the counter are both changed only inside this lock. SendData runs after
            // the lock is released, so senders do not hold it.
            lock (_lock)
            {
                _statsRecords.Add(record);
                if (_statsRecords.Count >= MAX_MEMORY_RECORDS)
                {
                    // The list is cleared after the save whatever TrySaveData reports.
                    _repo.TrySaveData(_statsRecords);
                    _statsRecords.Clear();
                }

                _recordsCount++;
                if (_recordsCount >= TELEMERY_SIZE)
                {
                    _recordsCount = 0;
                    isSend = true;
                }
            }

            if (isSend)
                SendData();
        }

        #endregion

        #region Отправка данных
        /// <summary>
        /// Отправка данных телеметрии
        /// </summary>
        private static void SendData()
        {
            // Rows are ordered by ROWID so each batch covers a contiguous ascending ROWID range.
            var data = _repo.GetData(null).OrderBy(v => v.ROWID).PrepareBatch(TELEMERY_SIZE);

            async Task<bool> trySendTelemery(TelemetryItemEx[] batch, System.Threading.CancellationToken _)
            {
                // The first and last ROWIDs bound the batch, and a success deletes exactly that
                // range.
                var firstRow = batch.First().ROWID;
                var lastRow = batch.Last().ROWID;

                return await _systemApi.TelemeryAsync(batch).ContinueWith(t =>
                {
                    if (t.Result.Success)
                    {
                        _repo.DeleteData($"rowid>={firstRow} and rowid<={lastRow}");
                        _logger.Trace($"Отправлена и удалена телеметрия {firstRow}-{lastRow}");
                    }
                    else
                    {
                        // удаляем избыточные записи
                        if(_repo.DataCount() - MAX_STORE_RECORDS > 0)
                            _repo.DeleteData($"rowid <= (SELECT rowid FROM {_repo.RepoTableName} ORDER BY rowid desc LIMIT 1 OFFSET {MAX_STORE_RECORDS}-1)");
                        
                        _logger.Warn($"Не отправлена телеметрия {firstRow}-{lastRow}");
                    }

                    return t.Result.Success;
                });
            }

            // The sends are started here and not awaited.
            data.ForEachAsync(trySendTelemery, default(System.Threading.CancellationToken), 4);
        }
        #endregion
    }
}
