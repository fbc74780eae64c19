using BridaZo.BondCalculator.Models;
using System.Collections.Generic;
using System.Collections.Immutable;

namespace BridaZo.BondCalculator
{
    /// <summary>
    /// Holds either an error message with no calculations or a list of calculations (Value as an
    /// immutable list, set by every constructor of BondCalculationResult.cs); IsError is set
    /// only by a non-empty message.
    /// </summary>
    public partial class BondCalculationResult
    {
        #region Ctor

        private BondCalculationResult(
            IEnumerable<BondCalculation> calculations,
            string error)
        {
            Calculations = calculations.ToImmutableList();
            IsError = !string.IsNullOrEmpty(error);
            Error = error;
        }

        #endregion Ctor

        #region Prop

        public ImmutableList<BondCalculation> Calculations { get; }
        public bool IsError { get; }

        #endregion Prop

    }
}
