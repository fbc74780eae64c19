/*
 * Registers default name-based AutoMapper maps for both bond timetable field versions, plus a map
 * from generic column definitions to timetable columns.
 */
using AutoMapper;
using Efir.DataHub.Models.Models.Bond;
using ss = RennoTra.Models;

namespace RennoTra.Mappers
{
    internal class TimeTableFieldsProfile : Profile
    {
        public TimeTableFieldsProfile()
        {
            CreateMap<TimeTableFields, ss.TimeTableFieldsEx>();
            CreateMap<ss.GenericColumnDefinition, ss.TimeTableFieldsColumns>();

            CreateMap<TimeTableV2Fields, ss.TimeTableV2FieldsEx>();
        }
    }
}
