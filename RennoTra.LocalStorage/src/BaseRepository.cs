/*
 * Stores and reads rows of model T in a SQLite table named by RepoTableName, using the first
 * property marked with KeyAttribute as the conflict key. Every database call goes through TryLock,
 * TryLockList or TryLockValue. These run the work under a lock, retry every 100 ms while SQLite
 * reports "database is locked", and create the table when it reports "no such table". The
 * constructor creates the table and records the model hash in RepoSettingsRepository. Saves upsert
 * all rows and stamp a last-update time in one transaction, and DataCount reads that stamp to
 * decide whether the table holds complete data.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Data;
using System.Data.SQLite;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using RennoTra.Models;

namespace RennoTra.LocalStorage
{
    public abstract class BaseRepository<T> : IRepository<T>
        where T : class, new()
    {
        private static readonly string[] _expectedErrors =
        {
            "database is locked",
            "no such table"
        };

        private const string ERR_NO_TABLE = "no such table";
        private const string ERR_DB_LOCKED = "database is locked";
        private const string NOT_AN_ERROR = "not an error";
        /// <summary>
        /// Static in a generic class, so there is one lock per closed type: all
        /// BaseRepository&lt;T&gt; instances for the same T share it, while repositories of
        /// different models run in parallel.
        /// </summary>
        private static readonly object _queryLocker = new();
        /// <summary>
        /// Set by TrySaveData before it waits for the lock, so DropTable on another thread sees an
        /// in-progress save even while the save is still queued.
        /// </summary>
        private volatile bool _isSaving;
        /// <summary>
        /// Zero means "not computed yet", and GetModelHash fills it on first use.
        /// </summary>
        private int _modelHash;
        public abstract string RepoTableName { get; }

        /// <summary>
        /// Name of the first property carrying KeyAttribute, or null when there is none. With null,
        /// inserts become plain inserts without upsert, GetMaxId throws, and deletes need an
        /// explicit condition.
        /// </summary>
        private readonly string? _primaryKey = typeof(T).GetProperties().FirstOrDefault(v => v.GetCustomAttribute<KeyAttribute>() != null)?.Name;

        internal BaseRepository(IConnection connection)
        {
            // Connection must be assigned before CreateTable, because CreateTable opens
            // connections and reaches RepoSettingsRepository through it.
            Connection = connection;
            CreateTable();
        }

        public virtual string? PrimaryKey => _primaryKey;

        internal IConnection Connection { get; set; }

        /// <summary>
        /// The connection object must also implement ILocalStorage, otherwise this cast throws
        /// InvalidCastException.
        /// </summary>
        public ILocalStorage LocalStorage => (ILocalStorage)Connection;

        public Type GetModelType() => typeof(T);

        public void DropTable()
        {
            // The flag is read outside the lock, so a drop refuses to start while any save of this
            // repository is in progress.
            if (_isSaving)
            {
                throw new Exception($"Нельзя удалить таблицу {RepoTableName}, идет сохранение данных");
            }

            var dropCmd = $@"DROP TABLE IF EXISTS {RepoTableName}";

            TryLock(() =>
            {
                using (var connection = Connection.GetConnection(true))
                {
                    using (var cmd = connection.CreateCommand(dropCmd))
                    {
                        cmd.ExecuteNonQuery();
                    }
                }

                // Removing the last-update entry makes DataCount return 0 for this table until the
                // next successful save.
                LocalStorage.RepoSettingsRepository.DeleteLastUpdate(RepoTableName);
            }, nameof(DropTable));
        }

        /// <summary>
        /// Only checks that at least one row exists, by reading a single ROWID. Unlike
        /// HasData(condition), it ignores the last-update entry.
        /// </summary>
        public bool HasData()
        {
            return TryLockValue(() =>
            {
                using (var connection = Connection.GetConnection())
                {
                    using (var cmd = connection.CreateCommand(@$"select ROWID from {RepoTableName} limit 1"))
                    {
                        using (var reader = cmd.ExecuteReader(CommandBehavior.SingleRow))
                        {
                            return reader.Read();
                        }
                    }
                }
            }, nameof(HasData));
        }

        public bool HasData(string condition)
        {
            // DataCount returns -1 on error and 0 without a last-update entry, so both cases give
            // false here.
            return DataCount(condition) > 0;
        }

        public int DataCount(string? condition = null)
        {
            try
            {
                return TryLockValue(() =>
                {
                    //Нету строк с тегом lastUpdate. Значит нету и полных данных в бд
                    if (!LocalStorage.RepoSettingsRepository.GetLastUpdate(this).HasValue)
                    {
                        return 0;
                    }

                    // The condition is appended verbatim, e.g. "Id > 5" gives "select count(*)
                    // from Items WHERE Id > 5".
                    var cmd = @$"select count(*) from {RepoTableName}" + FormatCondition(condition);

                    using (var connection = Connection.GetConnection())
                    {
                        using (var dbCommand = connection.CreateCommand(cmd))
                        {
                            return Convert.ToInt32(dbCommand.ExecuteScalar());
                        }
                    }
                }, nameof(DataCount));
            }
            catch (Exception ex) {
                // Any failure, including non-SQLite errors and rethrown SQLite errors, is logged
                // and turned into -1 instead of propagating.
                Connection.Logger.ErrorException($"Ошибка при чтении из таблицы:", ex);                
                return -1;
            }   
        }

        public void SaveDataInBackground(IEnumerable<T> data)
        {
            // Fire-and-forget: the bool result is discarded, so failures are visible only in the
            // log written by TrySaveData.
            Task.Run(() => TrySaveData(data));
        }

        public bool TrySaveData(IEnumerable<T> data)
        {
            return TrySaveData(data, DateTime.Now);
        }

        public bool TrySaveData(IEnumerable<T> data, DateTime? saveDate)
        {
            var dataList = data.ToList();
            // An empty input succeeds without touching the database, and the last-update stamp is
            // left unchanged.
            if (dataList.HasNothing())
            {
                return true;
            }

            // The properties bound per row exclude the paging base members and any property for
            // which IgnoreProperty is true.
            var modelProps = typeof(T).GetPropertiesDict().WithoutPagingBase().Values.Where(v => !v.IgnoreProperty());

            try
            {
                _isSaving = true;

                TryLock(() =>
                {
                    using (var connection = Connection.GetConnection(true))
                    {
                        using (var transaction = connection.BeginTransaction())
                        {
                            var updateCommand = CreateInsertCommand(connection);
                            updateCommand.Transaction = transaction;

                            // Parameters are built once from the first item and then refilled for
                            // every item, so all items must map to the same parameter set.
                            var parameters = DatabaseExt.CreateParameters(updateCommand, dataList.First());
                            // When no date is given, the stamp is taken once, so every row saved
                            // in this call shares the same update time.
                            var updateDate = saveDate ?? DateTime.Now;

                            foreach (var item in dataList)
                            {
                                DatabaseExt.SetParameters(parameters, item, modelProps);
                                updateCommand.ExecuteNonQuery();
                            }

                            // The stamp is written on the same connection and transaction, so it
                            // commits only together with the rows. If any row fails, Commit is
                            // never reached and disposing the transaction rolls everything back.
                            SaveLastUpdate(updateDate, connection, transaction);
                            transaction.Commit();
                        }
                    }
                }, nameof(TrySaveData));

                return true;
            }
            catch (Exception ex)
            {
                Connection.Logger.ErrorException($"Ошибка при сохранении в таблицу {RepoTableName}:", ex);
                return false;
            }
            finally
            {
                // Cleared on both success and failure, so DropTable is allowed again afterwards.
                _isSaving = false;
            }
        }

        private void SaveLastUpdate(DateTime date, IDbConnection connection, IDbTransaction transaction)
        {
            var settingsRepo = LocalStorage.RepoSettingsRepository;
            var sql = DatabaseExt.CreateInsertSql<RepoSettingsModel>(settingsRepo, "RepoName", "UpdateDate");
            // Upserts on the settings key, so the first save inserts the entry for this table and
            // later saves only overwrite UpdateDate.
            sql += $" ON CONFLICT({settingsRepo.PrimaryKey}) DO UPDATE SET {DatabaseExt.CreateUpdateSql<RepoSettingsModel>(this, "UpdateDate")}";

            using (var command = connection.CreateCommand<RepoSettingsModel>(sql))
            {
                command.Transaction = transaction;
                command.Parameters.RepoName = RepoTableName;
                command.Parameters.UpdateDate = date;
                command.ExecuteNonQuery();
            }
        }

        public IEnumerable<object?[]> GetDataArray(IEnumerable<string> fields, string? condition = null)
        {
            // An empty field list selects all columns with "*".
            var fieldsStr = fields.HasAny() ? fields.Join(",") : "*";
            var sql = $"SELECT {fieldsStr} from {RepoTableName} " + FormatCondition(condition);

            IEnumerable<object?[]> result = Enumerable.Empty<object?[]>();
            TryLock(() =>
            {
                using (var connection = Connection.GetConnection())
                {
                    using (var cmd = connection.CreateCommand(sql))
                    {
                        using (var reader = cmd.ExecuteReader())
                        {
                            // Rows are copied into a list before the reader and connection are
                            // disposed, so the returned sequence stays readable afterwards.
                            result = ExecuteEnumerableReader(reader);
                        }
                    }
                }
            }, nameof(GetDataArray));

            return result;
        }

        public IEnumerable<T> GetData(string? condition = null, Dictionary<string, object?>? parameters = null)
        {
            // When the model declares a ROWID property, SQLite's hidden rowid is selected first so
            // that property can be filled, e.g. "SELECT rowid,  * FROM Items".
            var rowIdVal = typeof(T).GetProperty("ROWID") == null ? null : "rowid, ";
            var cmd = @$"SELECT {rowIdVal} * FROM " + RepoTableName + FormatCondition(condition);

            return TryLockList(() =>
            {
                using (var connection = Connection.GetConnection())
                {
                    using (var dbCommand = connection.CreateCommand(cmd))
                    {
                        dbCommand.SetParameters(parameters);

                        // ToList forces the whole read before the command and connection are
                        // disposed. If the table was missing, TryLockList creates it and returns
                        // an empty sequence.
                        return dbCommand.ExecuteReader<T>().ToList();
                    }
                }
            }, nameof(GetData));
        }

        public IEnumerable<T1> ExecuteRead<T1>(string query) where T1 : class, new()
        {
            return TryLockList(() =>
            {
                using (var connection = Connection.GetConnection())
                {
                    using (var dbCommand = connection.CreateCommand(query))
                    {
                        // On "no such table" the recovery creates this repository's table, not
                        // necessarily a table named in the query, and returns an empty result.
                        return dbCommand.ExecuteReader<T1>().ToList();
                    }
                }
            }, nameof(ExecuteRead));
        }

        public int GetMaxId()
        {
            return TryLockValue(() =>
            {
                if (PrimaryKey.IsNone())
                {
                    // This is not a SQLiteException, so it passes through TryLockValue to the
                    // caller.
                    throw new Exception($"В таблице {RepoTableName} не установлен первичный ключ");
                }

                var cmd = $"select MAX({PrimaryKey}) from {RepoTableName}";

                using (var connection = Connection.GetConnection())
                {
                    using (var dbCommand = connection.CreateCommand(cmd))
                    {
                        using (var dbReader = dbCommand.ExecuteReader())
                        {
                            try
                            {
                                dbReader.Read();
                                // MAX over an empty table is NULL, GetInt32 throws on it, and the
                                // catch turns that into 0. For example, an empty table yields 0.
                                return dbReader.GetInt32(0);
                            }
                            catch
                            {
                                // ignored
                            }

                            return 0;
                        }
                    }
                }
            }, nameof(GetMaxId));
        }

        public void DeleteData(string? condition = null)
        {
            TryLock(() =>
            {
                // Argument errors from CreateDeleteCommand are not SQLiteExceptions, so they reach
                // the caller.
                using (var connection = Connection.GetConnection(true))
                {
                    using (var command = CreateDeleteCommand(connection, condition))
                    {
                        command.ExecuteNonQuery();
                    }
                }
            }, nameof(DeleteData));
        }

        public void DeleteAllData()
        {
            TryLock(() =>
            {
                using (var connection = Connection.GetConnection(true))
                {
                    // Unlike DropTable, this keeps the table and its last-update entry, so
                    // DataCount still runs the count and reports 0 rows.
                    using (var command = connection.CreateCommand($"DELETE FROM {RepoTableName}"))
                    {
                        command.ExecuteNonQuery();
                    }
                }
            }, nameof(DeleteAllData));
        }

        protected GenericCommand<T> CreateInsertCommand(IDbConnection connection)
        {
            var cmd = DatabaseExt.CreateInsertSql<T>(this);
            // With a key, a row whose key already exists is updated in place. Without one, every
            // call inserts new rows.
            if (PrimaryKey.Is())
            {
                cmd += $" ON CONFLICT({PrimaryKey}) DO UPDATE SET {DatabaseExt.CreateUpdateSql<T>(this)}";
            }
            return connection.CreateCommand<T>(cmd);
        }

        protected GenericCommand<T> CreateReplaceCommand(IDbConnection connection)
        {
            return connection.CreateCommand<T>(DatabaseExt.CreateReplaceSql<T>(this));
        }

        protected IDbCommand CreateDeleteCommand(IDbConnection connection, string? condition = null)
        {
            if (PrimaryKey.IsNone() && condition.IsNone())
            {
                throw new ArgumentException("KeyAttribute or condition must be specified", nameof(condition));
            }

            // An explicit condition takes precedence over the key. Without one, the key form uses
            // a SQLite named parameter, e.g. "DELETE FROM Items WHERE Id=$Id".
            var cmd = condition.Is()
                ? $"DELETE FROM {RepoTableName} WHERE {condition}"
                : $"DELETE FROM {RepoTableName} WHERE {PrimaryKey}=${PrimaryKey}";
            
            return connection.CreateCommand(cmd);
        }
        public void CreateTable()
        {
            var createSql = DatabaseExt.CreateModelSql(this);

            TryLock(() =>
            {
                using (var connection = Connection.GetConnection(true))
                {
                    //Таблица уже создана
                    if (HasTable(connection))
                    {
                        return;
                    }

                    // The settings repository skips this step because recording itself in its own
                    // table would go back through this same creation path.
                    if (GetType() != typeof(RepoSettingsRepository))
                    {
                        // Records the model hash for this table before the table exists. The call
                        // uses the settings repository's own lock and connection while this
                        // connection stays open.
                        LocalStorage.RepoSettingsRepository.TrySaveData(new[]
                        {
                            new RepoSettingsModel()
                            {
                                RepoName = RepoTableName,
                                ModelHash = GetModelHash()
                            }
                        });
                    }

                    using (var cmd = connection.CreateCommand(createSql))
                    {
                        cmd.ExecuteNonQuery();
                    }

                    // Indexes are created after the table, because they reference its columns.
                    DatabaseExt.CreateIndexesSql(this, connection).ForEach(v =>
                    {
                        using (var cmd = connection.CreateCommand(v))
                        {
                            cmd.ExecuteNonQuery();
                        }
                    });
                }
            });
        }

        public int GetModelHash()
        {
            // Hash of the generated CREATE statement, computed once and then reused. A computed
            // hash of exactly 0 is recomputed on every call.
            return _modelHash == 0 ? (_modelHash = DatabaseExt.CreateModelSql(this).GetHashCode()) : _modelHash;
        }

        private bool HasTable(IDbConnection cn)
        {
            // The table name is inlined into the query, and the count is 1 when a table with that
            // name exists.
            using var cmd = cn.CreateCommand($"SELECT COUNT(*) FROM sqlite_master WHERE type='table' AND name='{RepoTableName}'");
            using var reader = cmd.ExecuteReader();
            reader.Read();
            return reader.GetInt32(0) > 0;
        }

        private static string? FormatCondition(string? condition)
        {
            // Returns null for an empty condition, so string concatenation adds nothing.
            return condition.Is() ? $" WHERE {condition}" : null;
        }

        protected void TryLock(Action action, [CallerMemberName] string callerName = "")
        {
            while (true)
            {
                try
                {
                    lock (_queryLocker)
                    {
                        action.Invoke();
                    }

                    break;
                }
                catch (SQLiteException ex)
                {
                    // A locked database is retried every 100 ms with no retry limit.
                    if (ex.Message.Contains(ERR_DB_LOCKED))
                    {
                        Thread.Sleep(100);
                        continue;
                    }

                    EnsureHasTable(ex);

                    // Reached only when EnsureHasTable returned, i.e. for "not an error" or after
                    // creating a missing table. The action then runs once more, and a second
                    // failure propagates.
                    lock (_queryLocker)
                    {
                        action.Invoke();
                    }

                    break;
                }
            }
        }
        protected IEnumerable<T1> TryLockList<T1>(Func<IEnumerable<T1>> action, [CallerMemberName] string callerName = "")
        {
            IEnumerable<T1> result;
            while (true)
            {
                try
                {
                    lock (_queryLocker)
                    {
                        result = action.Invoke();
                        break;
                    }
                }
                catch (SQLiteException ex)
                {
                    if (ex.Message.Contains(ERR_DB_LOCKED))
                    {
                        Thread.Sleep(100);
                        continue;
                    }

                    EnsureHasTable(ex);

                    // Unlike TryLock, the action is not re-run after recovery: a freshly created
                    // table is empty, so an empty result is returned.
                    result = Enumerable.Empty<T1>();
                    break;
                }
            }

            return result;
        }
        protected TResult TryLockValue<TResult>(Func<TResult> action, [CallerMemberName] string callerName = "") where TResult : struct
        {
            TResult result;

            while (true)
            {
                try
                {
                    lock (_queryLocker)
                    {
                        result = action.Invoke();
                        break;
                    }
                }
                catch (SQLiteException ex)
                {
                    if (ex.Message.Contains(ERR_DB_LOCKED))
                    {
                        Thread.Sleep(100);
                        continue;
                    }

                    EnsureHasTable(ex);

                    // After recovery the default value is returned without re-running the action,
                    // e.g. 0 for int or false for bool.
                    result = default;
                    break;
                }
            }

            return result;
        }

        private void EnsureHasTable(SQLiteException ex)
        {
            // Messages containing "not an error" are swallowed, so the caller continues as after a
            // table creation.
            if (ex.Message.Contains(NOT_AN_ERROR))
            {
                return;
            }
            if (ex.Message.Contains(ERR_NO_TABLE))
            {
                CreateTable();
            }
            else
            {
                // Any other SQLite error leaves the retry loop and reaches the caller.
                throw ex;
            }
        }

        private static string? IsExpected(Exception ex)
        {
            return _expectedErrors.Any(ex.Message.Contains) ? " expected" : null;
        }

        internal static IEnumerable<object?[]> ExecuteEnumerableReader(IDataReader reader)
        {
            var rows = new List<object?[]>();
            while (reader.Read())
            {
                // One array per row, sized to the column count, holding the raw values from
                // GetValues, including DBNull for NULL columns.
                var values = new object?[reader.FieldCount];
                reader.GetValues(values);
                rows.Add(values);
            }

            return rows;
        }
    }
}
