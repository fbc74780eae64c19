/*
 * One portfolio position: instrument identifiers, exchange id, an integer quantity and a double
 * price, all settable.
 */
using System;

namespace RennoTra.Models
{
    public interface IVarPortfolioRow
    {
        TypedId TypedId { get; set; }
        string Isin { get; set; }
        string Type { get; set; }
        int ExchId { get; set; }
        int Qty { get; set; }
        double Price { get; set; }
    }
}
