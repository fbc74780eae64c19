/*
 * Holds a defaults count together with maximum and sum values for one group.
 */
namespace RennoTra.Models;

public class CreditRisk710PGroup
{
    public int DefaultsQty { get; set; }

    public double Max { get; set; }

    public double Sum { get; set; }
}
