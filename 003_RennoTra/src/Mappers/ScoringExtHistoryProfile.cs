/*
 * Registers a map that copies a scoring forecast base into a history record by matching member
 * names.
 */
using AutoMapper;
using Efir.DataHub.Models.Models.Emitent;
using RennoTra.Models;

namespace RennoTra.Mappers;

internal class ScoringExtHistoryProfile : Profile
{
  public ScoringExtHistoryProfile()
  {
    CreateMap<ScoringExtForecastBase, ScoringExtHistoryRecord>();
  }
}
