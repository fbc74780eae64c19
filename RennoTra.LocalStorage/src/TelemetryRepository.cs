/*
 * Stores telemetry items in addin_Telemetry, using BaseRepository's default primary key and
 * operations.
 */
using RennoTra.Models;

namespace RennoTra.LocalStorage
{
    public interface ITelemetryRepository : IRepository<TelemetryItemEx> { }

    public class TelemetryRepository : BaseRepository<TelemetryItemEx>, ITelemetryRepository
    {
        public TelemetryRepository(IConnection connection) : base(connection)
        {
        }

        public override string RepoTableName => "addin_Telemetry";
    }
}
