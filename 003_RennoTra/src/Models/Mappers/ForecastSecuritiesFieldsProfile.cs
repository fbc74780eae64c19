/*
 * Registers an AutoMapper map from the forecast library's SecuritiesFields to
 * ForecastSecuritiesFieldsEx, matching members by name.
 */
using AutoMapper;
using Efir.DataHub.Models.Models.Forecast;

namespace RennoTra.Models.Mappers;
internal class ForecastSecuritiesFieldsProfile : Profile
{
    public ForecastSecuritiesFieldsProfile()
    {
        CreateMap<SecuritiesFields, ForecastSecuritiesFieldsEx>();
    }
}
