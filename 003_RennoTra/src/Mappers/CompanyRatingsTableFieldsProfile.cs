/*
 * Maps company rating table rows into the worksheet and extended models, taking FininstId from the
 * text code. The extended model can in turn be mapped to the worksheet model by member name.
 */
using Efir.DataHub.Models.Models.Rating;
using RennoTra.Models;
using RennoTra.Models.SheetFunctions;

namespace RennoTra.Mappers
{
  internal class CompanyRatingsTableFieldsProfile : AutoMapper.Profile
  {
    public CompanyRatingsTableFieldsProfile()
    {
      CreateMap<CompanyRatingsTableFields, CompanyRatingsTableFieldsWS>()
        .ForMember(dst => dst.FininstId,
          opt => opt.MapFrom(src => ParseId(src.code)));

      CreateMap<CompanyRatingsTableFields, CompanyRatingsTableFieldsEx>()
        .ForMember(dst => dst.FininstId,
          opt => opt.MapFrom(src => ParseId(src.code)));

      CreateMap<CompanyRatingsTableFieldsEx, CompanyRatingsTableFieldsWS>();
    }

    /// <summary>
    /// Returns the code as a long when it parses, otherwise null. For example, "123" gives 123,
    /// while "A12", an empty string or null give null.
    /// </summary>
    private static long? ParseId(string code)
    {
      if (long.TryParse(code, out var l))
        return l;

      return default;
    }
  }
}
