/*
 * Registers the maps used for custom reports. These map the scoring source into the custom report
 * source type, map custom MSFO and RSBU report records into the extended report models with
 * report_id becoming Id, and map custom RSBU rows into report rows.
 */
using AutoMapper;
using Efir.DataHub.Models.Models.Emitent;
using Efir.DataHub.Models.Models.Report;
using Efir.DataHub.Models.Requests.V2.Scoring;
using RennoTra.Models;

namespace RennoTra.Mappers
{
  /// <summary>
  /// Маппинг полей для кастомных пользовательских отчетов
  /// </summary>
  internal class CustomReportsProfile : Profile
  {
    public CustomReportsProfile()
    {
      CreateMap<ScoringSource, CustomReportSourceType>();

      //Для МСФО
      CreateMap<CustomMsfoReportFieldsEx, MsfoReportFieldsHyperEx>()
        .ForMember(dst => dst.Id, opt => opt.MapFrom(src => src.report_id))
        ;

      //Для РСБУ
      CreateMap<CustomRsbuReportFieldsEx, RsbuReportFieldsEx>()
        .ForMember(dst => dst.Id, opt => opt.MapFrom(src => src.report_id))
        ;

      CreateMap<CustomRsbuReportRow, ReportRow>();
    }
  }
}
