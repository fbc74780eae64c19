/*
 * Builds a SQLite connection string from the database path in the settings file, falling back to
 * the default local storage file. Each request opens a new connection with UCase and LCase custom
 * functions bound, and WAL journal mode is set on the first connection this instance opens.
 */
using System;
using System.Collections.Concurrent;
using System.Data;
using System.Data.SQLite;
using System.Reflection;
using RennoTra.Models;
using RennoTra.Models.Connection;

namespace RennoTra.LocalStorage
{
    public class ConnectionManager : IConnectionManager
    {
        private readonly AppFolders _appFolders;
        private string _connectionString;
        private static readonly object _connectionPoolLock = new();
        private volatile bool _pragmaEnabled;

        public ConnectionManager(AppFolders appFolders)
        {
            _appFolders = appFolders;
            UpdateConnection();
        }

        public void UpdateConnection()
        {
            var dbPath = AddinSettings.FromFile(_appFolders.AppSettingsFile).appSettings?.DatabasePath ?? _appFolders.LocalStorageFile;

            // A UNC path with one leading double backslash gets another pair, e.g.
            // "\\server\share\db" becomes "\\\\server\share\db". Paths already starting with four
            // backslashes are left alone.
            if (dbPath.StartsWith(@"\\") && !dbPath.StartsWith(@"\\\\"))
            {
                dbPath = @"\\" + dbPath;
            }

            _connectionString = $@"Data source={dbPath};Cache=Shared;BusyTimeout=2000";
        }

        public IDbConnection GetConnection()
        {
            // Every call opens a fresh connection, and the caller owns it and must dispose it.
            var con = new SQLiteConnection(_connectionString);
            con.Open();

            var ucase = typeof(SqliteFunctions.UCase).GetCustomAttribute<SQLiteFunctionAttribute>();
            var lcase = typeof(SqliteFunctions.LCase).GetCustomAttribute<SQLiteFunctionAttribute>();

            con.BindFunction(ucase, new SqliteFunctions.UCase());
            con.BindFunction(lcase, new SqliteFunctions.LCase());

            if (!_pragmaEnabled)
            {
                using (var cmd = new SQLiteCommand("PRAGMA journal_mode=WAL;", con))
                {
                    cmd.ExecuteNonQuery();
                }
                _pragmaEnabled = true;
            }
            
            return con;
        }

        public IDbConnection GetWriteConnection()
        {
            // The static lock is held only while the connection opens. Work done later on the
            // returned connection is not serialized by it.
            lock (_connectionPoolLock)
            {
                return GetConnection();
            }
        }
    }
}
