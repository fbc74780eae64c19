/*
 * Keeps one row per repository table in addin_RepoSettings, keyed by RepoName, holding the table's
 * last update time and model hash. Every lookup builds its WHERE clause with KeyFilter from the
 * repository's RepoTableName.
 */
using System;
using System.Linq;

namespace RennoTra.LocalStorage
{
    public class RepoSettingsRepository : BaseRepository<RepoSettingsModel>, IRepoSettingsRepository
    {
        public RepoSettingsRepository(IConnection connection) : base(connection)
        {
        }

        public override string RepoTableName => "addin_RepoSettings";

        private static string KeyFilter(string key)
        {
            // Single quotes are doubled for SQL, so the key a'b yields RepoName='a''b'.
            return $"RepoName='{key?.Replace("'", "''")}'";
        }

        public DateTime? GetLastUpdate(IRepository repository)
        {
            // Null when the table has no row yet.
            return GetData(KeyFilter(repository.RepoTableName)).FirstOrDefault()?.UpdateDate;
        }

        public void SetLastUpdate(IRepository repository, DateTime lastUpdate)
        {
            // An existing row keeps its stored model hash; only a new row takes the repository's
            // current hash.
            var settings = GetData(KeyFilter(repository.RepoTableName)).FirstOrDefault()
                ?? new RepoSettingsModel() { RepoName = repository.RepoTableName, ModelHash = repository.GetModelHash() };

            settings.UpdateDate = lastUpdate;

            TrySaveData(new[] { settings });
        }

        public void DeleteLastUpdate(string repoTableName)
        {
            TryLock(() =>
            {
                // Removes the whole row, so both the update time and the model hash are lost for
                // that table.
                var sql = "DELETE FROM " + RepoTableName + " WHERE " + KeyFilter(repoTableName);

                using (var conn = Connection.GetConnection(true))
                    using (var cmd = conn.CreateCommand(sql))
                        cmd.ExecuteNonQuery();
            }, nameof(DeleteLastUpdate));
        }
        
        public void DeleteAll()
        {
            TryLock(() =>
            {
                // Empties the table, so every repository afterwards reads as having no update time
                // or hash.
                var sql = "DELETE FROM " + RepoTableName;

                using (var conn = Connection.GetConnection(true))
                    using (var cmd = conn.CreateCommand(sql))
                        cmd.ExecuteNonQuery();
            }, nameof(DeleteAll));
        }

        public int? GetModelHash(IRepository repository)
        {
            return GetData(KeyFilter(repository.RepoTableName)).FirstOrDefault()?.ModelHash;
        }

        public void SaveModelHash(IRepository repository)
        {
            TrySaveData(new [] { new RepoSettingsModel() { RepoName = repository.RepoTableName, ModelHash = repository.GetModelHash() } });
        }
    }
}
