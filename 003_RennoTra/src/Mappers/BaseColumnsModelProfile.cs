/*
 * Registers AutoMapper maps that copy BaseColumns into both the sheet-function BaseColumnsModel
 * and CommonColumns by matching member names.
 */
using AutoMapper;
using RennoTra.Models;

#nullable disable

namespace RennoTra.Mappers
{
  internal class BaseColumnsModelProfile : Profile
  {
    public BaseColumnsModelProfile()
    {
        CreateMap<BaseColumns, Models.SheetFunctions.BaseColumnsModel>();
        CreateMap<BaseColumns, CommonColumns>();
    }
  }
}
