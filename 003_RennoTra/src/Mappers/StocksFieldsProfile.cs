/*
 * Registers a default AutoMapper map, by member name, from StocksFields to StocksFieldsEx.
 */
using AutoMapper;
using Efir.DataHub.Models.Models.Moex;
using ss = RennoTra.Models;

namespace RennoTra.Mappers
{
    internal class StocksFieldsProfile : Profile
    {
        public StocksFieldsProfile()
        {
            CreateMap<StocksFields, ss.StocksFieldsEx>();
        }
    }
}
