/*
 * Declares one asynchronous stress-scenario calculation. Portfolio, PFI and scenario tables arrive
 * as two-dimensional object arrays, alongside instrument-type lists, and three
 * StressTestProvider.BaseStressResult sequences come back.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace RennoTra.Providers
{
    public interface IStressTestProvider
    {
        /// <summary>
        /// The tuple's named elements separate instrument results, PFI detail rows and PFI results.
        /// </summary>
        Task<(IEnumerable<StressTestProvider.BaseStressResult> instruments, IEnumerable<StressTestProvider.BaseStressResult> pfisDetails,
            IEnumerable<StressTestProvider.BaseStressResult> pfis)> CalcStressScenariosAsync(
            object[,] portfolioArray, object[,] pfiArray,
            object[,] scenariosArray, DateTime date, string edition,
            string[] instrTypes, string[] pfiInstrTypes,
            string[] gBondTypes, string[] cBondTypes,
            string[] shareTypes, string[] moneyTypes);
    }
}
