/*
 * Maps RUPrice securities to table dh_RuPriceSecurities, keyed by fintoolid. The class is
 * internal, so outside code reaches it only through IRuPriceSecuritiesRepository.
 */
using Efir.DataHub.Models.Models.RUPrice;
using RennoTra.Models;

namespace RennoTra.LocalStorage
{
    public interface IRuPriceSecuritiesRepository : IRepository<SecuritiesFields> { }

    internal class RuPriceSecuritiesRepository : BaseRepository<SecuritiesFields>, IRuPriceSecuritiesRepository
    {
        public RuPriceSecuritiesRepository(IConnection connection) : base(connection) { }

        public override string RepoTableName => "dh_RuPriceSecurities";
        public override string PrimaryKey => nameof(SecuritiesFields.fintoolid);
    }
}
