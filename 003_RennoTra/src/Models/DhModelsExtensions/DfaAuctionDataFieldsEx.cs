/*
 * Extends the auction data fields with ISIN and registration code strings, each labelled by a
 * Description attribute.
 */
using Efir.DataHub.Models.Models.Dfa;
using System.ComponentModel;

namespace RennoTra.Models.DhModelsExtensions
{
    /// <summary>
    /// Методология
    /// </summary>
    public class DfaAuctionDataFieldsEx : AuctionDataFields
    {
        [Description("Код ISIN")]
        public string IsinCode { get; set; }

        [Description("Регистрационный код")]
        public string RegCode { get; set; }
    }
}
