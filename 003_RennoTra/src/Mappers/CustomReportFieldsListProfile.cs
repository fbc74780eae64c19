/*
 * Registers maps between custom report list records. The RSBU and MSFO list models are filled
 * either from their extended list types by member name or from the generic custom list record.
 */
using AutoMapper;
using Efir.DataHub.Models.Models.Report;
using RennoTra.Models;

namespace RennoTra.Mappers
{
  /// <summary>
  /// Маппинг списка кастомных пользовательских отчетов
  /// </summary>
  public class CustomReportFieldsListProfile : Profile
  {
    public CustomReportFieldsListProfile()
    {
      CreateMap<RsbuReportListFieldsEx, RsbuCustomReportListFields>();
      

      // The generic record holds its identifier in report_id, so it is copied into guid
      // explicitly, and the remaining members match by name.
      CreateMap<CustomReportListFields, RsbuCustomReportListFields>()
        .ForMember(dst => dst.guid, opt => opt.MapFrom(src => src.report_id));


      CreateMap<MsfoReportListFieldsEx, MsfoCustomReportListFields>();


      CreateMap<CustomReportListFields, MsfoCustomReportListFields>()
        .ForMember(dst => dst.guid, opt => opt.MapFrom(src => src.report_id));


      CreateMap<CustomReportListFields, RsbuReportListFieldsEx>();
    }
  }
}
