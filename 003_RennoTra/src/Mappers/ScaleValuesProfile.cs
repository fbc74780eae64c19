/*
 * Registers a map from rating scale values to their extended type through matching member names.
 */
using AutoMapper;
using Efir.DataHub.Models.Models.Rating;
using RennoTra.Models.Ratings;

namespace RennoTra.Mappers;

internal class ScaleValuesProfile : Profile
{
  public ScaleValuesProfile()
  {
    CreateMap<ScaleValueFields, ScaleValueFieldsEx>();
  }
}
