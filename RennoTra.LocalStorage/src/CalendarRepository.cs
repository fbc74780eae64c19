/*
 * Stores TimeTableV2Fields rows in dh_InfoCalendarV2 with no declared primary key column.
 */
using Efir.DataHub.Models.Models.Bond;

namespace RennoTra.LocalStorage
{
    public interface ICalendarRepository : IRepository<TimeTableV2Fields> { }

    /// <summary>
    /// CreateIndexesSql reads this attribute and creates idx_dh_InfoCalendarV2_FinToolID if that
    /// index does not exist yet.
    /// </summary>
    [Index("FinToolID")]
    public class CalendarRepository : BaseRepository<TimeTableV2Fields>, ICalendarRepository
    {
        public CalendarRepository(IConnection connection) : base(connection) { }
        public override string RepoTableName => "dh_InfoCalendarV2";
        public override string PrimaryKey => null;
    }
}
