/*
 * Gives indexed, counted access to a portfolio's rows, each an IVarPortfolioRow.
 */
namespace RennoTra.Models
{
    public interface IVarPortfolio<TRow>
        where TRow : IVarPortfolioRow
    {
        TRow Item(int index);
        int Count { get; }
    }
}
