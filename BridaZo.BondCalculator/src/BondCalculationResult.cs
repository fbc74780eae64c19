/*
 * Holds either a sequence of bond calculations or an error message, built through static factories
 * over private constructors, with HasError telling the cases apart by a non-null Error.
 */
using System.Collections.Generic;
using System.Linq;
using BridaZo.BondCalculator.Models;

namespace BridaZo.BondCalculator
{
    public partial class BondCalculationResult
    {
        public IEnumerable<BondCalculation> Value { get; }

        public string Error { get; }

        public static BondCalculationResult FromValue(IEnumerable<BondCalculation> value) =>
            new BondCalculationResult(value);

        /// <summary>
        /// Wraps a single calculation in a one-element list.
        /// </summary>
        public static BondCalculationResult FromValue(BondCalculation value) =>
            new BondCalculationResult(new List<BondCalculation>(){value});

        public static BondCalculationResult FromError(string error) =>
            new BondCalculationResult(error);

        public bool HasError => Error != null;
        
        public static BondCalculationResult Empty() => new BondCalculationResult(Enumerable.Empty<BondCalculation>());

        private BondCalculationResult(IEnumerable<BondCalculation> value) : this(value, null)
        {
            Value = value;
            Error = null;
        }

        /// <summary>
        /// An error result has a null Value, not an empty one, while Empty() gives an empty
        /// sequence with no error.
        /// </summary>
        private BondCalculationResult(string error) : this(new List<BondCalculation>(), error)
        {
            Value = null;
            Error = error;
        }
    }
}
