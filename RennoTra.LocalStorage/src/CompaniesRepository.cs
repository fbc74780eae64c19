/*
 * Caches EmitentsFieldsReduced rows in dh_BridaZoSelectCompaniesCache and keeps the base
 * PrimaryKey. Its constructor is internal, so only this assembly can create it.
 */
using RennoTra.Models;

namespace RennoTra.LocalStorage
{
    public interface ICompaniesRepository : IRepository<EmitentsFieldsReduced> { }

    public class CompaniesRepository : BaseRepository<EmitentsFieldsReduced>, ICompaniesRepository
    {
        internal CompaniesRepository(IConnection connection) : base(connection) { }
        public override string RepoTableName => "dh_BridaZoSelectCompaniesCache";
    }
}
