/*
 * Collects a long and a short amount from Import634Row values. It either splits rate-converted
 * amounts by sign or takes the row's ready-made position fields, which it then scales by 1000.
 */
using RennoTra.Helpers;

namespace RennoTra
{
    internal class MetalPosition
    {
        public decimal Short;
        public decimal Long;
        public string Name;
        public string Code;

        public decimal Total =>
            Short + Long;

        public decimal TotalThousandRub =>
            (Short + Long) / 1000;

        public void Calculate(Import634Row row, bool calcPositions)
        {
            var rate = row.Rate ?? 1;
            if (calcPositions)
            {
                CalcPosition(row.Balance * rate);
                CalcPosition(row.Spot * rate);
                CalcPosition(row.Urgent * rate);
                CalcPosition(row.Optional * rate);
                CalcPosition(row.Guarant * rate);
            }
            else
            {
                // Long takes priority: ShortPositions is read only when LongPositions is null or
                // zero.
                if ((row.LongPositions ?? 0M) != 0M)
                    Long = row.LongPositions.Value;
                else if ((row.ShortPositions ?? 0M) != 0M)
                    Short = row.ShortPositions.Value;
            }

            if (!calcPositions)
            {
                Long *= 1000;
                Short *= 1000;
            }
        }

        private void CalcPosition(decimal? value)
        {
            // Positive values add to Long, while negatives and zero add to Short, so Short holds a
            // negative sum; a null value adds nothing. Example: Balance 500 and Spot -300 at rate
            // 2 give Long 1000, Short -600 and Total 400.
            if (value > 0)
                Long += value.Value;
            else
                Short += value ?? 0;
        }
    }
}
