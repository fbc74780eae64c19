/*
 * Maps corporate-action field descriptions (ActionField) into CAFields, renaming source members
 * such as Name to Code and the Note members to the Comment members. Two GetFormat helpers derive
 * the Excel number format for each field. A missing Order is replaced by a value past LAST_ENTITY
 * that is built from the field's ID.
 */
using System;
using AutoMapper;
using Efir.DataHub.Models.Models.CorporateAction;
using RennoTra.Models;

#nullable disable

namespace RennoTra.Mappers
{
  internal class CAFieldsProfile : Profile
  {
    /// <summary>
    /// Offset added to a field's ID when the field has no Order, so such fields get values of 1000
    /// or more while IDs are non-negative.
    /// </summary>
    private const int LAST_ENTITY = 1000;

    public CAFieldsProfile()
    {
        // In the Order mapping, ?? binds looser than +, so a present Order is used as is and a
        // null Order becomes 1000 + ID; for example, ID 7 gives 1007.
        CreateMap<ActionField, CAFields>()
          .ForMember(dst => dst.Code, opt => opt.MapFrom(src => src.Name))
          .ForMember(dst => dst.NameRus, opt => opt.MapFrom(src => src.ShortNameRus))
          .ForMember(dst => dst.NameEng, opt => opt.MapFrom(src => src.ShortNameEng))
          .ForMember(dst => dst.CommentRus, opt => opt.MapFrom(src => src.NoteRus))
          .ForMember(dst => dst.CommentEng, opt => opt.MapFrom(src => src.NoteEng))
          .ForMember(dst => dst.GroupNameRus, opt => opt.MapFrom(src => src.GroupNameRus))
          .ForMember(dst => dst.GroupNameEng, opt => opt.MapFrom(src => src.GroupNameEng))
          .ForMember(dst => dst.FieldType, opt => opt.MapFrom(src => src.FieldType))
          .ForMember(dst => dst.FieldUsage, opt => opt.MapFrom(src => src.FieldUsage))
          .ForMember(dst => dst.NumberFormat, opt => opt.MapFrom(src => GetFormat(src)))
          .ForMember(dst => dst.GroupCode, opt => opt.MapFrom(src => src.Group))
          .ForMember(dst => dst.Order, opt => opt.MapFrom(src => src.Order ?? LAST_ENTITY + Convert.ToInt32(src.ID)));
    }
    
    
    /// <summary>
    /// The issuerinn field is forced to text format whatever its FieldType; any other field takes
    /// its format from its type alone.
    /// </summary>
    private static string GetFormat(ActionField field)
    {
      return field.Name.EqualsInvariant("issuerinn") ? Models.ExcelNumberFormat.Text : GetFormat(field.FieldType);
    }

    /// <summary>
    /// Returns an Excel pattern for Int64, DateTime and Date; any other type string, null included,
    /// falls to the default branch and yields null.
    /// </summary>
    private static string GetFormat(string fieldType)
    {
      switch (fieldType)
      {
        case "Int64": return "0";
        case "DateTime": return "m/d/yyyy h:mm";
        case "Date": return "m/d/yyyy";
        
        default:
          return null;
      }
    }
  }
}
