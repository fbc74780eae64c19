/*
 * Registers a name-matched map from common digital asset data into the extended common-data model.
 */
using AutoMapper;
using Efir.DataHub.Models.Models.Dfa;
using RennoTra.Models;

namespace RennoTra.Mappers
{
  internal class DfaCommonDataFieldsProfile : Profile
  {
    public DfaCommonDataFieldsProfile()
    {
      CreateMap<CommonDataFields, DfaCommonDataFieldsEx>();
    }
  }
}
