/*
 * Stores GroupedFieldDescription rows in dh_BridazoMetadata, with codename as the PRIMARY KEY
 * column, which CreateUpdateSql leaves out of SET.
 */
using Efir.DataHub.Models.Models.Info;

namespace RennoTra.LocalStorage
{
    public interface IMetadataRepository : IRepository<GroupedFieldDescription> { }

    public class MetadataRepository : BaseRepository<GroupedFieldDescription>, IMetadataRepository
    {
        public MetadataRepository(IConnection connection) : base(connection) { }
        public override string RepoTableName => "dh_BridazoMetadata";
        public override string PrimaryKey => "codename";
    }
}
