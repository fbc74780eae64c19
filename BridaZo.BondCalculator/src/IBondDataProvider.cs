/*
 * Declares the async source that assembles a BondCalcData from a bond id, an optional start date,
 * a price and a value type.
 */
using System;
using System.Threading.Tasks;
using Efir.DataHub.Models.Requests.V2.Bond;
using BridaZo.BondCalculator.Models;

namespace BridaZo.BondCalculator
{
    public interface IBondDataProvider
    {
        Task<BondCalcData> GetBondCalcDataAsync(string id, DateTime? dateFrom, double price, CalculateBondValueType valueType);
    }
}
