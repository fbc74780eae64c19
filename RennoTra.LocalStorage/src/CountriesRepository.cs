/*
 * Stores CountriesFields rows in dh_DictionaryCountries, and names country_id as the column that
 * CreateModelSql marks PRIMARY KEY when the table is created.
 */
using Efir.DataHub.Models.Models.Dictionary;

namespace RennoTra.LocalStorage
{
    public interface ICountriesRepository : IRepository<CountriesFields> { }

    public class CountriesRepository : BaseRepository<CountriesFields>, ICountriesRepository
    {
        public CountriesRepository(IConnection connection) : base(connection) { }
        public override string RepoTableName => "dh_DictionaryCountries";
        public override string PrimaryKey => "country_id";
    }
}
