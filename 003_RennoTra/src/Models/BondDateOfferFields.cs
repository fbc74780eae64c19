/*
 * Adds id_liter, id_litertype, litera and act_code to the offer fields it inherits.
 */
namespace RennoTra.Models;

public class BondDateOfferFields : OffersFieldsEx
{
    public int? id_liter { get; set; }

    public int? id_litertype { get; set; }

    public string litera { get; set; }

    public string act_code { get; set; }
}
