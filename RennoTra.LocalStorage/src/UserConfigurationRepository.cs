/*
 * Keeps user-configuration instruments in the addin_UserConfiguration table through
 * BaseRepository, with SecId as the model's key. The repository adds only All, which returns what
 * GetData yields.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace RennoTra.LocalStorage
{
    /// <summary>
    /// Инструмент пользовательской конфигурации: код на Мосбирже и идентификатор инструмента
    /// </summary>
    public class UserConfigurationRepoModel
    {
        /// <summary>
        /// SecId, not FinToolId, is marked as the key that identifies a row.
        /// </summary>
        [Key]
        public string SecId { get; set; }
        public long FinToolId { get; set; }
    }

    public interface IUserConfigurationRepository : IRepository<UserConfigurationRepoModel>
    {
        /// <summary>
        /// Все инструменты пользовательской конфигурации
        /// </summary>
        IEnumerable<UserConfigurationRepoModel> All();
    }

    public class UserConfigurationRepository : BaseRepository<UserConfigurationRepoModel>, IUserConfigurationRepository
    {
        public UserConfigurationRepository(IConnection connection) : base(connection) { }
        /// <summary>
        /// Overrides the base repository's table name with this model's table.
        /// </summary>
        public override string RepoTableName => "addin_UserConfiguration";

        public IEnumerable<UserConfigurationRepoModel> All() => GetData();
    }
}
