using Efir.DataHub.Models.Models.Listing;
using RennoTra.Models;

namespace RennoTra.LocalStorage
{
    public interface ITradingInstrumentsRepository : IRepository<InstrumentsFieldsEx> { }

    public class TradingInstrumentsRepository : BaseRepository<InstrumentsFieldsEx>, ITradingInstrumentsRepository
    {
        internal TradingInstrumentsRepository(IConnection connection) : base(connection) { }

        public override string RepoTableName => "dh_InfoInstruments";
        public override string PrimaryKey => nameof(InstrumentsFields.Id_iss);
    }
}
