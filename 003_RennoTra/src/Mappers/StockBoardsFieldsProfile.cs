/*
 * Registers a default AutoMapper map, matching members by name, from StockBoardsFields to
 * StockBoardsFieldsEx.
 */
using AutoMapper;
using Efir.DataHub.Models.Models.Moex;
using ss = RennoTra.Models;

namespace RennoTra.Mappers
{
    internal class StockBoardsFieldsProfile : Profile
    {
        public StockBoardsFieldsProfile()
        {
            CreateMap<StockBoardsFields, ss.StockBoardsFieldsEx>();
        }
    }
}
