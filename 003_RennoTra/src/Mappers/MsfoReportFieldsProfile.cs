/*
 * Maps an MSFO report record to its Hyper variant. It also folds three report-list sources
 * (extended, bank and custom) into the one MsfoReportListFieldsEx type, all by name matching.
 */
using AutoMapper;

namespace RennoTra.Mappers
{
    class MsfoReportFieldsProfile : Profile
    {
        public MsfoReportFieldsProfile()
        {
            CreateMap<Models.MsfoReportFieldsEx, Models.MsfoReportFieldsHyperEx>();

            CreateMap<Models.MsfoExtendedReportListFieldsEx, Models.MsfoReportListFieldsEx>();
            CreateMap<Models.MsfoBankReportListFieldsEx, Models.MsfoReportListFieldsEx>();
            CreateMap<Models.MsfoCustomReportListFields, Models.MsfoReportListFieldsEx>();
        }
    }
}
