/*
 * Common data row adapted for paging. IsinCode reads and writes the inherited Isin, which
 * ExcludeFields names, and the explicit IPagingBase.rn forwards to the inherited rn.
 */
using Efir.DataHub.Models.Models;
using Efir.DataHub.Models.Models.Dfa;
using Newtonsoft.Json;
using System.ComponentModel;

namespace RennoTra.Models
{
    [ExcludeFields("Isin")]
    public class DfaCommonDataFields : CommonDataFields, IPagingBase
    {
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public int counter { get; set; }
        [Description("Код ISIN")]
        public string IsinCode { get => Isin; set => Isin = value; }

        #region Interfaces
        int IPagingBase.rn
        {
            get => rn;
            set => rn = value;
        }
        #endregion
    }
}
