/*
 * Registers a name-matched map from digital asset classification records into the full
 * classification model.
 */
using AutoMapper;
using Efir.DataHub.Models.Models.Dfa;
using RennoTra.Models;

namespace RennoTra.Mappers
{
  internal class DfaClassificationFieldsProfile : Profile
  {
    public DfaClassificationFieldsProfile()
    {
      CreateMap<ClassificationFields, DfaClassificationFullFields>();
    }
  }
}
