/*
 * Stores EnumsFields rows in dh_InfoEnums; it sets only the table name and keeps the inherited
 * PrimaryKey.
 */
using Efir.DataHub.Models.Models.Info;

namespace RennoTra.LocalStorage
{
    public interface IEnumsRepository : IRepository<EnumsFields> { }

    public class EnumsRepository : BaseRepository<EnumsFields>, IEnumsRepository
    {
        public EnumsRepository(IConnection connection) : base(connection) { }
        public override string RepoTableName => "dh_InfoEnums";
    }
}
