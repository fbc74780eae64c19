using BridaZo.BondCalculator.Models;
using System.Collections.Generic;
using System.Collections.Immutable;

namespace BridaZo.BondCalculator
{
    /// <summary>
    /// Holds either an error message with no calculations or a list of calculations; IsError is set
    /// only by a non-empty message.
    /// </summary>
    public class BondCalculationResult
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
        public string Error { get; }

        #endregion Prop

        #region Public

        public static BondCalculationResult FromError(string error)
        {
            return new BondCalculationResult(new List<BondCalculation>(), error);
        }

        public static BondCalculationResult FromValue(IEnumerable<BondCalculation> calculations)
        {
            return new BondCalculationResult(calculations, "");
        }

        #endregion Public
    }
}
