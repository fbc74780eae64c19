/*
 * Copies a data hub liquidity rating record into the local LiqRatingParamsFields type by matching
 * property names.
 */
using AutoMapper;

namespace RennoTra.Mappers
{
    internal class LiqRatingParamsFieldsProfile : Profile
    {
        public LiqRatingParamsFieldsProfile()
        {
            CreateMap<Efir.DataHub.Models.Models.Risk.LiquidityRatingFields, Models.SheetFunctions.LiqRatingParamsFields>();
        }
    }
}
