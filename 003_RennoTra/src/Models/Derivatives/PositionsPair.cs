/*
 * The two legs from a calculator. IsValid checks only that both legs exist, not their values.
 */
namespace RennoTra.Models.Derivatives
{
    public class PositionsPair
    {
        public PositionResult First { get; set; } 
        public PositionResult Second { get; set; }

        public bool IsValid()
        {
            return First != null && Second != null;
        }
    }
}
