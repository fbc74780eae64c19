/*
 * Maps the data hub scoring types Graph, Owner and Subsection onto the local MainOwnerGraph,
 * MainOwnerOwner and RatingContributionSection types, and each map relies on property names
 * matching.
 */
using AutoMapper;

namespace RennoTra.Mappers
{
    class MainOwnerProfile : Profile
    {
        public MainOwnerProfile()
        {
            CreateMap<Efir.DataHub.Models.Models.Scoring.Graph, Models.MainOwnerGraph>();
            CreateMap<Efir.DataHub.Models.Models.Scoring.Owner, Models.MainOwnerOwner>();
            CreateMap<Efir.DataHub.Models.Models.Scoring.Subsection, Models.RatingContributionSection>();
        }
    }
}
