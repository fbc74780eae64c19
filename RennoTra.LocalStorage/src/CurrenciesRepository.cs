/*
 * Stores CurrenciesWithKkvFields rows in dh_InfoCurrencies; it sets only the table name and keeps
 * the PrimaryKey it inherits from BaseRepository.
 */
using Efir.DataHub.Models.Models.Info;

namespace RennoTra.LocalStorage
{
    public interface ICurrenciesRepository : IRepository<CurrenciesWithKkvFields> { }

    public class CurrenciesRepository : BaseRepository<CurrenciesWithKkvFields>, ICurrenciesRepository
    {
        public CurrenciesRepository(IConnection connection) : base(connection) { }
        public override string RepoTableName => "dh_InfoCurrencies";
    }
}
