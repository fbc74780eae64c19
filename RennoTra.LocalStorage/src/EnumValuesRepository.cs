/*
 * Stores EnumValuesRepoModel rows in dh_InfoEnumValues. With a null PrimaryKey, no column is
 * declared PRIMARY KEY, so the table can hold duplicate rows.
 */
using Efir.DataHub.Models.Models.Info;

namespace RennoTra.LocalStorage
{
    public interface IEnumValuesRepository : IRepository<EnumValuesRepoModel> { }

    public class EnumValuesRepository : BaseRepository<EnumValuesRepoModel>, IEnumValuesRepository
    {
        public EnumValuesRepository(IConnection connection) : base(connection) { }
        public override string RepoTableName => "dh_InfoEnumValues";
        public override string PrimaryKey => null;
    }
}
