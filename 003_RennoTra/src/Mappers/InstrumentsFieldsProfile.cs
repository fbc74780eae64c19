/*
 * Maps the data hub's InstrumentsFields record to two local types, TradingInstrumentsFieldsEx and
 * InstrumentsFieldsEx, using only AutoMapper's property-name matching.
 */
using AutoMapper;

namespace RennoTra.Mappers
{
    internal class InstrumentsFieldsProfile : Profile
    {
        public InstrumentsFieldsProfile()
        {
            CreateMap<Efir.DataHub.Models.Models.Info.InstrumentsFields, Models.TradingInstrumentsFieldsEx>();
            CreateMap<Efir.DataHub.Models.Models.Info.InstrumentsFields, Models.InstrumentsFieldsEx>();
        }
    }
}
