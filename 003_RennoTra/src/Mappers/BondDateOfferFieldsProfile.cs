/*
 * Registers one AutoMapper map from OffersFieldsEx to BondDateOfferFields that copies members
 * whose names match.
 */
using AutoMapper;
using RennoTra.Models;

#nullable disable

namespace RennoTra.Mappers
{
  internal class BondDateOfferFieldsProfile : Profile
  {
    public BondDateOfferFieldsProfile()
    {
      CreateMap<OffersFieldsEx, BondDateOfferFields>();
    }
  }
}
