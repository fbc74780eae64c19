/*
 * Stores DfaCommonDataFields rows in dh_DfaCommonData, and names Fintoolid as the column that
 * CreateModelSql declares PRIMARY KEY when it creates the table.
 */
using RennoTra.Models;

namespace RennoTra.LocalStorage
{
    public interface IDfaInstrumentsRepository : IRepository<DfaCommonDataFields> { }

    public class DfaInstrumentsRepository : BaseRepository<DfaCommonDataFields>, IDfaInstrumentsRepository
    {
        public DfaInstrumentsRepository(IConnection connection) : base(connection) { }
        public override string RepoTableName => "dh_DfaCommonData";
        public override string PrimaryKey => "Fintoolid";
    }
}
