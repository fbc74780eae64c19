/*
 * Holds two one-row, three-column object arrays, Base and Currency, created empty at construction.
 */
namespace RennoTra
{
    internal class ResolvedPfiPositionResult
    {
        public object[,] Base { get; }
        public object[,] Currency { get; }
        public ResolvedPfiPositionResult()
        {
            Base = new object[1, 3];
            Currency = new object[1, 3];
        }
    }
}
