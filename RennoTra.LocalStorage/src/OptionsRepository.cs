/*
 * Maps MOEX option records (OptionsFieldsEx) to table dh_MoexOptions, keyed by id_options. The
 * internal constructor lets only this assembly create it.
 */
using Efir.DataHub.Models.Models.Moex;
using RennoTra.Models;

namespace RennoTra.LocalStorage
{
    public interface IOptionsRepository : IRepository<OptionsFieldsEx> { }

    public class OptionsRepository : BaseRepository<OptionsFieldsEx>, IOptionsRepository
    {
        internal OptionsRepository(IConnection connection) : base(connection) { }
        public override string RepoTableName => "dh_MoexOptions";

        public override string PrimaryKey => nameof(OptionsFields.id_options);
    }
}
