/*
 * Holds the name, description and type label of one add-in component, with a Russian Description
 * attribute on each property as its caption.
 */
using static RennoTra.Models.UI.RibbonMenu;
using System;
using System.ComponentModel;

namespace RennoTra.Models
{
    public class AddinComponentFields
    {
        public AddinComponentFields(string name, string description, ObjectTypeEnum type)
        {
            this.Name = name;
            this.Description = description;
            // The enum is kept only as the string GetEnumDescription returns, not as an
            // ObjectTypeEnum value.
            this.Type = type.GetEnumDescription();
        }

        [Description("Название компонента")]
        public string Name { get; set; }

        [Description("Описание компонента")]
        public string Description { get; set; }

        [Description("Тип компонента")]
        public string Type { get; set; }
    }
}
