/*
 * Adds DictionaryName and FieldName string columns to the EnumValuesFields row shape.
 */
using Efir.DataHub.Models.Models.Info;

namespace RennoTra.LocalStorage
{
    public class EnumValuesRepoModel : EnumValuesFields
    {
        public string DictionaryName { get; set; }
        public string FieldName { get; set; }
    }
}
