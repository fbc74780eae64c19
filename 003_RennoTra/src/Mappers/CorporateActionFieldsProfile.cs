/*
 * Registers a name-matched map from corporate action records into the local corporate action
 * model.
 */
using AutoMapper;
using Efir.DataHub.Models.Models.CorporateAction;
using RennoTra.Models;

namespace RennoTra.Mappers
{
  internal class CorporateActionFieldsProfile : Profile
  {
    public CorporateActionFieldsProfile()
    {
      CreateMap<ActionsFields, CorporateActionFields>();
    }
  }
}
