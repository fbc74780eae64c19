/*
 * ConstituentFieldsWithStatus adds an IsActive flag to the base constituent fields.
 * ConstituentFieldsEx builds on it with Russian and English nicknames and an ISIN.
 */
using Efir.DataHub.Models.Models.Indicator;
using System.ComponentModel;

namespace RennoTra.Models
{
  
    public class ConstituentFieldsWithStatus : ConstituentFields
    {
        /// <summary>
        /// IsActive is a plain bool, so a row whose status was never set reads as inactive.
        /// </summary>
        [Description("Признак активности")]
        public bool IsActive { get; set; }
    }

    public class ConstituentFieldsEx : ConstituentFieldsWithStatus
    {
        [Description("Краткое наименование индикатора (рус.)")]
        public string nickname { get; set; }
        [Description("Краткое наименование индикатора (анг.)")]
        public string enickname { get; set; }
        [Description("ISIN")]
        public string isincode { get; set; }
    }
}
