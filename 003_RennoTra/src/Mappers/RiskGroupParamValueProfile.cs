/*
 * Registers a map from RiskGroupParamValue to its extended type, filled by matching member names.
 */
using AutoMapper;
using RennoTra.Models;

namespace RennoTra.Mappers;

internal class RiskGroupParamValueProfile : Profile
{
  public RiskGroupParamValueProfile()
  {
    CreateMap<RiskGroupParamValue, RiskGroupParamValueEx>();
  }
}
