/*
 * Registers an AutoMapper map that copies TypeTreeFields into TypeTreeFieldsEx by matching member
 * names.
 */
using AutoMapper;
using Efir.DataHub.Models.Models.Info;
using RennoTra.Models;

namespace RennoTra.Mappers
{
    internal class TypeTreeFieldsProfile : Profile
    {
        public TypeTreeFieldsProfile()
        {
            CreateMap<TypeTreeFields, TypeTreeFieldsEx>();
        }
    }
}
