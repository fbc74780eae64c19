/*
 * Keeps add-in settings in addin_Settings as rows of Name, Value text and Type, where Name is the
 * StorageSettings member name. Reads parse the stored text through Connection.TypesParser. Writes
 * and deletes each open their own write connection inside TryLock, labelled with the method name.
 */
using System;
using System.Linq;
using RennoTra.Log;
using RennoTra.Models;

namespace RennoTra.LocalStorage
{
    public class SettingsRepository : BaseRepository<SettingsRepoModel>, ISettingsRepository
    {
        const string REPO_TABLE_NAME = "addin_Settings";

        public SettingsRepository(IConnection connection) : base(connection)
        {
        }

        public override string RepoTableName => REPO_TABLE_NAME;

        public T GetSetting<T>(StorageSettings key)
        {
            // For example, ModelsVersion gives Name='ModelsVersion'. Enum names contain no quotes,
            // so no escaping is needed here.
            var condition = $"{nameof(SettingsRepoModel.Name)}='{key}'";

            var dbValue = GetData(condition);
            // No row gives default(T), for example null for a reference type or 0 for int.
            if (!dbValue.Any())
                return default;

            return Connection.TypesParser.Parse(dbValue.First().Value, default(T));
        }

        public void SetSetting<T>(StorageSettings key, T value)
        {
            TryLock(() =>
            {
                using (var conn = Connection.GetConnection(true))
                {
                    using (var cmd = CreateInsertCommand(conn))
                    {
                        cmd.Parameters.Name = key.ToString();
                        // The value is stored as ToString() text: new Version(1, 2) becomes 1.2
                        // with Type Version. A null value leaves Value null and Type unset.
                        cmd.Parameters.Value = value?.ToString();
                        if (value != null)
                            cmd.Parameters.Type = value.GetType().Name;

                        cmd.ExecuteNonQuery();
                    }
                }
            }, nameof(SetSetting));
        }

        public void DeleteSetting(StorageSettings key)
        {
            TryLock(() =>
            {
                using (var conn = Connection.GetConnection(true))
                {
                    var condition = $"{nameof(SettingsRepoModel.Name)}='{key}'";
                    using (var cmd = CreateDeleteCommand(conn, condition))
                    {
                        cmd.ExecuteNonQuery();
                    }
                }
            }, nameof(DeleteSetting));
        }
    }
}
