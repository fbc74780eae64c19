/*
 * Maps info instruments to table dh_InfoInstruments, keyed by Id_iss. The internal constructor
 * lets only this assembly create it.
 */
using Efir.DataHub.Models.Models.Info;
using RennoTra.Models;

namespace RennoTra.LocalStorage
{
    public interface ITradingInstrumentsRepository : IRepository<InstrumentsFieldsEx> { }

    public class TradingInstrumentsRepository : BaseRepository<InstrumentsFieldsEx>, ITradingInstrumentsRepository
    {
        internal TradingInstrumentsRepository(IConnection connection) : base(connection) { }

        public override string RepoTableName => "dh_InfoInstruments";
        public override string PrimaryKey => nameof(InstrumentsFieldsEx.Id_iss);
    }
}
