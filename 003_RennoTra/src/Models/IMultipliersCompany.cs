using Efir.DataHub.Models.Models;
using System.ComponentModel;

namespace RennoTra.Models
{
    /// <summary>
    /// Множитель компании
    /// </summary>
    public interface IMultipliersCompany
    {
        /// <summary>Наименование эмитента на русском языке</summary> 
        [Description("Краткое наименование")]
        string ShortName_RUS { get; set; }
        /// <summary>Полное наименование эмитента на русском языке</summary>  
        [Description("Полное наименование")]
        string FullName_RUS { get; set; }
        /// <summary>Краткое наименование эмитента по НРД на русском языке. Не заполняется для нерезидентов.</summary>  
        [Description("Краткое наименование НРД")]
        string ShortName_RUS_NRD { get; set; }
        /// <summary>Полное наименование эмитента по НРД на русском языке. Не заполняется для нерезидентов.</summary>  
        [Description("Полное наименование НРД")]
        string FullName_RUS_NRD { get; set; }
    }
}
